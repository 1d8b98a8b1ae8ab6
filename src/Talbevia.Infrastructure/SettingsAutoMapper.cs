using System.Collections.Generic;
using AutoMapper;
using Talbevia.Contracts;
using Talbevia.Infrastructure.Settings;

namespace Talbevia.Infrastructure
{
    /// <summary>
    /// Maps the settings the user edits to the settings the host runs with.
    /// </summary>
    public static class SettingsAutoMapper
    {
        public static void Initialize()
        {
            // This configures AutoMapper's static mapper. It must run before any Mapper.Map call.
            Mapper.Initialize(configuration =>
            {
                // Members are matched by name.
                configuration.CreateMap<HostSideSettings, GrabberSettings>();

                // One ICE server entry carries one URL.
                configuration.CreateMap<GeneralSettings.IceServer, WebRtcSignalingSettings.IceServerSettings>()
                    .ForMember(d => d.Urls, o => o.MapFrom(s => new List<string> { s.Url }));

                // The password is converted to string explicitly before it is assigned.
                configuration.CreateMap<GeneralSettings, WebRtcSignalingSettings.SignalingServerSettings>()
                    .ForMember(d => d.Url, o => o.MapFrom(s => s.SignalingServerUrl))
                    .ForMember(d => d.Username, o => o.MapFrom(s => s.SignalingServerUsername))
                    .ForMember(d => d.Password, o => o.MapFrom(s => (string)s.SignalingServerPassword));

                // SignalingServer is built from the whole GeneralSettings through the map above.
                configuration.CreateMap<GeneralSettings, WebRtcSignalingSettings>()
                    .ForMember(d => d.SignalingServer, o => o.MapFrom(s => s));
            });
        }
    }
}
