/*
 * Provides an editor control for choosing the media pipeline of a Connection while keeping the
 * choice within a list of supported pipelines. Setting Connection copies its PipelineType into
 * SelectedPipeline, and later changes to SelectedPipeline are written back to that connection.
 * Replacing SupportedPipelines, in-place changes to a collection assigned to it, and each Loaded
 * event all run UpdateSupportedPipelines. That method enables or disables the per-type wrappers in
 * PipelineTypes and re-coerces SelectedPipeline. Coercion replaces a selection missing from
 * SupportedPipelines with the first supported entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Talbevia.Contracts;
using Talbevia.Infrastructure.Settings;
using Calnolin.Extensions;
using Calnolin.Presentation;
using Calnolin.Presentation.Controls;
using Calnolin.Presentation.Resources;

namespace Talbevia
{
    public class ConnectionMediaSettingsEditor : BaseControl
    {
        /// <summary>
        /// Both pipeline types are supported at first, so by default every wrapper is enabled and
        /// no selection is coerced away.
        /// </summary>
        private static readonly List<PipelineType> DefaultPipelineTypes = new List<PipelineType> {PipelineType.Native, PipelineType.WebRTC};

        /// <summary>
        /// Defaults to Native. Coercion runs before the change callback, so
        /// OnSelectedPipelineChanged receives the already-coerced value.
        /// </summary>
        public static readonly DependencyProperty SelectedPipelineProperty =
            DependencyProperty.Register( "SelectedPipeline", typeof(PipelineType),
            typeof(ConnectionMediaSettingsEditor),new UIPropertyMetadata(PipelineType.Native, OnSelectedPipelineChanged,OnCoerceSelectedPipeline) );

        public static readonly DependencyProperty ConnectionProperty =
            DependencyProperty.Register( "Connection", typeof(Connection), typeof(ConnectionMediaSettingsEditor),
                                        new UIPropertyMetadata( OnConnectionChanged ) );

        /// <summary>
        /// The default is a collection copied from DefaultPipelineTypes.
        /// OnSupportedPipelinesChanged runs only when another collection is assigned.
        /// </summary>
        public static readonly DependencyProperty SupportedPipelinesProperty =
            DependencyProperty.Register( "SupportedPipelines", typeof(ObservableCollection<PipelineType>), typeof(ConnectionMediaSettingsEditor),
                                        new UIPropertyMetadata( new ObservableCollection<PipelineType>(DefaultPipelineTypes), OnSupportedPipelinesChanged ) );


        /// <summary>
        /// Each editor sets a wrapper list of its own in its constructor, as it sets the wrappers'
        /// IsEnabled and tooltip flags from its own SupportedPipelines.
        /// </summary>
        public static readonly DependencyProperty PipelineTypesProperty =
            DependencyProperty.Register( "PipelineTypes", typeof(ObservableCollection<PipelineTypeWrapper>), typeof(ConnectionMediaSettingsEditor), 
                new UIPropertyMetadata( new ObservableCollection<PipelineTypeWrapper>(GetPipelineTypes()) ) );


        /// <summary>
        /// Tooltip text given to the Native wrapper for when that choice is disabled.
        /// </summary>
        private const string NativeDisabledToolTip = "Native media transport is not available when WebRTC relay is used";
        private const string WebRTCDisabledToolTip = "WebRTC media transport is supported for public connections only";


        /// <summary>
        /// Yields new wrapper objects on every enumeration, Native first and then WebRTC, each
        /// carrying its disabled tooltip. Because of this, the constructor's call gives each editor
        /// wrappers of its own.
        /// </summary>
        private static IEnumerable<PipelineTypeWrapper> GetPipelineTypes()
        {
            yield return new PipelineTypeWrapper( PipelineType.Native ) { DisabledToolTip = NativeDisabledToolTip };
            yield return new PipelineTypeWrapper( PipelineType.WebRTC ) { DisabledToolTip = WebRTCDisabledToolTip };
        }


        private static object OnCoerceSelectedPipeline( DependencyObject d, object basevalue )
        {
            var instance = (ConnectionMediaSettingsEditor)d;

            // Example: with SupportedPipelines {WebRTC} and a base value of Native, this returns
            // WebRTC. With an empty list it returns the enum's default value, which is then not in
            // the list either.
            if ( !instance.SupportedPipelines.Contains( (PipelineType)basevalue ) )
            {
                return instance.SupportedPipelines.FirstOrDefault();
            }

            return basevalue;
        }


        private static void OnConnectionChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var instance = (ConnectionMediaSettingsEditor)d;
            var connection = (Connection)e.NewValue;
            // A null connection leaves SelectedPipeline as it was.
            if ( connection == null )
            {
                return;
            }
            // This goes through coercion, so an unsupported pipeline on the connection becomes the
            // first supported one. OnSelectedPipelineChanged may then write that value back to the
            // connection.
            instance.SelectedPipeline = connection.PipelineType;
        }


        private static void OnSelectedPipelineChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ConnectionMediaSettingsEditor instance = (ConnectionMediaSettingsEditor)d;

            // Writes back only when the previous selection was supported. Example: with the
            // default Native and SupportedPipelines {WebRTC}, UpdateSupportedPipelines coerces the
            // selection to WebRTC. Because Native was not supported, the connection keeps its
            // value.
            if ( instance.Connection != null && instance.SupportedPipelines.Contains( (PipelineType)e.OldValue ) )
            {
                instance.Connection.PipelineType = (PipelineType)e.NewValue;
            }
        }


        private static void OnSupportedPipelinesChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var instance = (ConnectionMediaSettingsEditor)d;

            var oldPipelines = (ObservableCollection<PipelineType>)e.OldValue;

            if ( oldPipelines != null )
            {
                // Detaching from the old collection stops its later edits from refreshing this
                // editor.
                oldPipelines.CollectionChanged -= instance.OnSupportedPipelinesUpdated;
            }

            var newPipelines = (ObservableCollection<PipelineType>)e.NewValue;
            if ( newPipelines != null )
            {
                // Lets in-place adds and removes on the new collection refresh the wrappers and
                // the selection.
                newPipelines.CollectionChanged += instance.OnSupportedPipelinesUpdated;
            }

            // Refreshes at once, because the new collection's contents may differ from the old
            // one's.
            instance.UpdateSupportedPipelines();
        }

        public Connection Connection
        {
            get 
            { 
                return (Connection)GetValue( ConnectionProperty );
            }
            set 
            {
                SetValue( ConnectionProperty, value );
            }
        }


        public ObservableCollection<PipelineTypeWrapper> PipelineTypes
        {
            get
            {
                return (ObservableCollection<PipelineTypeWrapper>)GetValue( PipelineTypesProperty );
            }
            set
            {
                SetValue( PipelineTypesProperty, value );
            }
        }


        public PipelineType SelectedPipeline
        {
            get 
            { 
                return (PipelineType)GetValue( SelectedPipelineProperty );
            }
            set 
            {
                SetValue( SelectedPipelineProperty, value );
            }
        }

        public ObservableCollection<PipelineType> SupportedPipelines
        {
            get 
            { 
                return (ObservableCollection<PipelineType>)GetValue( SupportedPipelinesProperty );
            }
            set 
            {
                SetValue( SupportedPipelinesProperty, value );
            }
        }

        /// <summary>
        /// Forwards any change to the subscribed SupportedPipelines collection to the shared
        /// refresh logic.
        /// </summary>
        private void OnSupportedPipelinesUpdated( object sender, NotifyCollectionChangedEventArgs e )
        {
            UpdateSupportedPipelines();
        }


        static ConnectionMediaSettingsEditor()
        {
            // Points the default style key at this type, then registers Resource.ControlStyle as
            // its default style.
            DefaultStyleKeyProperty.OverrideMetadata( typeof(ConnectionMediaSettingsEditor), 
                new FrameworkPropertyMetadata( typeof(ConnectionMediaSettingsEditor) ) );
            ResourceHelper.SetDefaultStyle( typeof(ConnectionMediaSettingsEditor), Resource.ControlStyle );
        }

        /// <summary>
        /// Resources that are exposed by <see cref="ConnectionMediaSettingsEditor"/>.
        /// </summary>
        public class Resource : ResourceStorage<Resource>
        {
            /// <summary>
            /// Pack URI of the XAML dictionary that both descriptors below point at.
            /// </summary>
            private static readonly Uri DefaultResourceDictionarySource =
                    new Uri( "/Talbevia;component/Controls/ConnectionMediaSettingsEditor.xaml", UriKind.RelativeOrAbsolute );

            public Resource() {}

            /// <summary>
            /// Control style for <see cref="ConnectionMediaSettingsEditor"/> control.
            /// </summary>
            public static ResourceDescriptor ControlStyle
            {
                get
                {
                    // GetResource receives a factory lambda and the "ControlStyle" ID, and the
                    // lambda builds a descriptor from the ID it is given.
                    return GetResource(
                        id =>
                        new ResourceDescriptor
                        {
                            ID = id,
                            Description = "Default " + nameof( ConnectionMediaSettingsEditor ) + " style",
                            ResourceType = typeof ( Style ),
                            ResourceDictionary = DefaultResourceDictionarySource,
                        }, "ControlStyle" );
                }
            }

            /// <summary>
            /// Default control template for <see cref="ConnectionMediaSettingsEditor"/> control.
            /// </summary>
            public static ResourceDescriptor ControlTemplate
            {
                get
                {
                    return GetResource(
                        id =>
                        new ResourceDescriptor
                        {
                            ID = id,
                            Description = "Default " + nameof( ConnectionMediaSettingsEditor ) + " control template",
                            ResourceType = typeof ( ControlTemplate ),
                            ResourceDictionary = DefaultResourceDictionarySource,
                        }, "ControlTemplate" );
                }
            }
        }

        public ConnectionMediaSettingsEditor() 
        {
            // PipelineTypes must be set before any call to UpdateSupportedPipelines, which writes
            // its flags onto whatever collection PipelineTypes holds.
            PipelineTypes = new ObservableCollection<PipelineTypeWrapper>(GetPipelineTypes());
            // Runs each time Loaded fires. This brings flags and selection in line even when
            // SupportedPipelines is left at its default, for which no change callback runs.
            Loaded += ( sender, args ) => { UpdateSupportedPipelines(); };            
        }

        /// <summary>
        /// Reads SupportedPipelines and PipelineTypes without null checks, so both collections are
        /// expected to be set.
        /// </summary>
        private void UpdateSupportedPipelines()
        {
            // With an empty list, every wrapper is disabled and its tooltip is hidden. Otherwise
            // only the unsupported wrappers are disabled, and their tooltips are shown.
            var anySpecified = SupportedPipelines.Any();

            foreach ( var pipelineType in this.PipelineTypes )
            {
                pipelineType.IsEnabled = SupportedPipelines.Contains( pipelineType.Value );
                pipelineType.ShowDisabledToolTip = anySpecified;
            }
            // Re-runs OnCoerceSelectedPipeline against the updated list without a new base value.
            // A selection that just became unsupported therefore moves to the first supported
            // entry.
            CoerceValue( SelectedPipelineProperty );
        }


        /// <summary>
        /// Per-type item for the view that pairs a PipelineType with its display name, enabled flag
        /// and disabled-state tooltip. These are dependency properties, so bindings see changes
        /// made by UpdateSupportedPipelines.
        /// </summary>
        public class PipelineTypeWrapper : DependencyObject
        {
            public static readonly DependencyProperty DisabledToolTipProperty = DependencyProperty.Register( "DisabledToolTip", typeof(string), typeof(PipelineTypeWrapper),
                                                                                                new UIPropertyMetadata( null ) );

            /// <summary>
            /// Defaults to enabled until UpdateSupportedPipelines runs.
            /// </summary>
            public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register( "IsEnabled", typeof(bool), typeof(PipelineTypeWrapper), new UIPropertyMetadata( true ) );

            public static readonly DependencyProperty NameProperty = DependencyProperty.Register( "Name", typeof(string), typeof(PipelineTypeWrapper), new UIPropertyMetadata( null ) );

            /// <summary>
            /// Defaults to true. UpdateSupportedPipelines clears it when SupportedPipelines is
            /// empty.
            /// </summary>
            public static readonly DependencyProperty ShowDisabledToolTipProperty = DependencyProperty.Register( "ShowDisabledToolTip", typeof(bool), typeof(PipelineTypeWrapper), new UIPropertyMetadata( true ) );

            public static readonly DependencyProperty ValueProperty = DependencyProperty.Register( "Value", typeof(PipelineType), typeof(PipelineTypeWrapper), new UIPropertyMetadata() );

            public PipelineTypeWrapper( PipelineType type )
            {
                Value = type;
                // Name is computed once here from the type. Setting Value later does not update
                // it.
                Name = type.GetDisplayName();
            }

            public string DisabledToolTip
            {
                get 
                { 
                    return (string)GetValue( DisabledToolTipProperty );
                }
                set 
                {
                    SetValue( DisabledToolTipProperty, value );
                }
            }

            public bool IsEnabled
            {
                get 
                { 
                    return (bool)GetValue( IsEnabledProperty );
                }
                set 
                {
                    SetValue( IsEnabledProperty, value );
                }
            }

            public string Name
            {
                get 
                { 
                    return (string)GetValue( NameProperty );
                }
                set 
                {
                    SetValue( NameProperty, value );
                }
            }

            public bool ShowDisabledToolTip
            {
                get 
                { 
                    return (bool)GetValue( ShowDisabledToolTipProperty );
                }
                set 
                {
                    SetValue( ShowDisabledToolTipProperty, value );
                }
            }

            public PipelineType Value
            {
                get 
                { 
                    return (PipelineType)GetValue( ValueProperty );
                }
                set 
                {
                    SetValue( ValueProperty, value );
                }
            }
        }
    }
}
