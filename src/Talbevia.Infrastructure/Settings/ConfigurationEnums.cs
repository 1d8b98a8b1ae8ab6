/*
 * Enumerations for screencast settings: the network transport and the output frame rate. The
 * Display attribute names give the labels for each frame rate.
 */
using System.ComponentModel.DataAnnotations;

namespace Talbevia.Infrastructure.Settings
{
	public enum ScreencastNetworkProtocol
	{
		SRT,
		RTP,
		UDP
	}

	public enum ScreencastFrameRate
	{
		[Display(Name = "Original")]
		Original,
		[Display(Name = "30p")]
		Custom30,
		[Display(Name = "60p")]
		Custom60,
		[Display(Name = "PAL 25p")]
		PAL25,
		[Display(Name = "PAL 50p")]
		PAL50,
		[Display(Name = "NTSC 29.97p")]
		NTSC2997,
		[Display(Name = "NTSC 59.94p")]
		NTSC5994
	}
}
