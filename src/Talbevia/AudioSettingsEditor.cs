/*
 * A WPF templated control that exposes a pipeline type and a ConnectionAudioSettings object as
 * dependency properties, so its XAML template can bind to them. The static constructor registers
 * both properties and sets up the default style. The nested Resource class describes the default
 * style and control template, which live in one XAML dictionary inside the Talbevia assembly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Talbevia.Contracts;
using Talbevia.Infrastructure.Settings;
using Calnolin.Presentation;
using Calnolin.Presentation.Controls;
using Calnolin.Presentation.Resources;

namespace Talbevia
{
	public class AudioSettingsEditor : BaseControl
	{
		public static readonly DependencyProperty PipelineTypeProperty;
		public static readonly DependencyProperty SettingsProperty;

		/// <summary>
		/// A static constructor runs once, before the first instance is created, so the properties
		/// and the style key are in place before any template reads them.
		/// </summary>
		static AudioSettingsEditor()
		{
			// Both properties are registered without metadata, so no change callback runs and the
			// control does not react to new values by itself.
			PipelineTypeProperty = DependencyProperty.Register("PipelineType", typeof (PipelineType), typeof (AudioSettingsEditor));
			SettingsProperty = DependencyProperty.Register("Settings", typeof (ConnectionAudioSettings), typeof (AudioSettingsEditor));
			// Overriding the default style key makes WPF look up a style keyed by this type, not
			// the style of BaseControl.
			DefaultStyleKeyProperty.OverrideMetadata(typeof (AudioSettingsEditor), new FrameworkPropertyMetadata(typeof (AudioSettingsEditor)));
			ResourceHelper.SetDefaultStyle(typeof (AudioSettingsEditor), Resource.ControlStyle);
		}

		public PipelineType PipelineType
		{
			get => (PipelineType)GetValue(PipelineTypeProperty);
		    set => SetValue(PipelineTypeProperty, value);
		}

		public ConnectionAudioSettings Settings
		{
			get => (ConnectionAudioSettings)GetValue(SettingsProperty);
		    set => SetValue(SettingsProperty, value);
		}

		public class Resource : ResourceStorage<Resource>
		{
			public static ResourceDescriptor ControlStyle
			{
				get
				{
					// Both descriptors point at the same dictionary and differ only in description
					// and resource type: Style here, ControlTemplate below.
					return GetResource(id => new ResourceDescriptor()
					{
						ID = id,
						Description = "Default AudioSettingsEditor style",
						ResourceType = typeof(Style),
						ResourceDictionary = DefaultResourceDictionarySource,
					});
				}
			}

			public static ResourceDescriptor ControlTemplate
			{
				get
				{
					return GetResource(id => new ResourceDescriptor()
					{
						ID = id,
						Description = "Default AudioSettingsEditor control template",
						ResourceType = typeof(ControlTemplate),
						ResourceDictionary = DefaultResourceDictionarySource,
					});
				}
			}

			/// <summary>
			/// The private constructor prevents instances, so the descriptors are reached only
			/// through the static properties.
			/// </summary>
			private Resource()
			{ }

			/// <summary>
			/// Relative component URI into the Talbevia assembly, shared by both descriptors.
			/// </summary>
			private static readonly Uri DefaultResourceDictionarySource = new Uri("/Talbevia;component/Controls/AudioSettingsEditor.xaml", UriKind.RelativeOrAbsolute);
		}
	}
}
