/*
 * Holds a connection's per-session audio state as two registered properties, mute defaulting to
 * false and volume to 1f, each read and written through the PropertyStorage by its static key.
 */
using Talbevia.Contracts;
using Calnolin;
using Calnolin.Extensions;

namespace Talbevia.Infrastructure.Settings
{
    public class ConnectionSessionSettings : PropertyStorage
    {
        public static readonly IProperty AudioMutedProperty = Property.Register<bool>(
            new Property<bool>() { Name = nameof(AudioMuted), OwnerType = typeof(ConnectionSessionSettings), DefaultValueAction = () => false });

        public bool AudioMuted
        {
            get => (bool)GetValue(AudioMutedProperty);
            set => SetValue(AudioMutedProperty, value);
        }

        /// <summary>
        /// No coercion is registered for volume, so values are not clamped to any range here.
        /// </summary>
        public static readonly IProperty AudioVolumeProperty = Property.Register<float>(
            new Property<float>() { Name = nameof(AudioVolume), OwnerType = typeof(ConnectionSessionSettings), DefaultValueAction = () => 1f });

        public float AudioVolume
        {
            get => (float)GetValue(AudioVolumeProperty);
            set => SetValue(AudioVolumeProperty, value);
        }
    }
}
