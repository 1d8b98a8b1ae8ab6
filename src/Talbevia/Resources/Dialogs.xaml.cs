/*
 * Shows modal pop-up dialogs for Prism interaction-request notifications and confirmations, styled
 * and decorated from resources in Dialogs.xaml. Alert and Confirm each build a PopupWindow with
 * the small pop-up style and an icon that depends on the kind of request. Both pass the request
 * content through WrapContent and block in ShowDialog until the window closes. Only Confirm writes
 * back, setting Confirmed from the dialog result.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Calnolin.Presentation;
using Calnolin.Presentation.Resources;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Talbevia.Resources
{
    public class Dialogs : Calnolin.Presentation.ResourceStorage<Dialogs>
    {
        /// <summary>
        /// Each descriptor pairs the ID given as GetResource's last argument with the Dialogs.xaml
        /// source and the expected resource type, which ResourceHelper uses for the typed lookups
        /// in Alert, Confirm and WrapContent.
        /// </summary>
        public static ResourceDescriptor AlertIconContent
        {
            get { return GetResource(id => new ResourceDescriptor {ID = id, Description = "AlertIconContent", ResourceType = typeof(object), ResourceDictionary = DefaultResourceDictionarySource}, "AlertIconContent"); }
        }

        public static ResourceDescriptor ConfirmationIconContent
        {
            get { return GetResource(id => new ResourceDescriptor {ID = id, Description = "ConfirmationIconContent", ResourceType = typeof(object), ResourceDictionary = DefaultResourceDictionarySource}, "ConfirmationIconContent"); }
        }

        public static ResourceDescriptor SmallPopupWindowStyle
        {
            get { return GetResource(id => new ResourceDescriptor {ID = id, Description = "SmallPopupWindowStyle", ResourceType = typeof(Style), ResourceDictionary = DefaultResourceDictionarySource}, "SmallPopupWindowStyle"); }
        }

        public static ResourceDescriptor TextContentDataTemplate
        {
            get { return GetResource(id => new ResourceDescriptor {ID = id, Description = "TextContentDataTemplate", ResourceType = typeof(DataTemplate), ResourceDictionary = DefaultResourceDictionarySource}, "TextContentDataTemplate"); }
        }

        /// <summary>
        /// owner only positions the window: when given, the pop-up is owned by its containing
        /// window and centred on it, otherwise it is centred on screen. The confirm button is
        /// collapsed and a null Title falls back to Alert.
        /// </summary>
        public static void Alert(INotification notification, ContentControl owner = null)
        {
            if (notification == null) 
                throw new ArgumentNullException("notification");

            var window = new PopupWindow
            {
                Style = ResourceHelper.GetResource<Style>(SmallPopupWindowStyle),
                Owner = owner != null ? Window.GetWindow(owner) : null,
                ConfirmButtonVisibility = Visibility.Collapsed,
                WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner,
                Title = notification.Title ?? "Alert",
                PopupContent = new PopupContent
                {
                    Content = WrapContent(notification.Content),
                    IconContent = ResourceHelper.GetResource<object>(AlertIconContent)
                }
            };

            // Blocks until the user closes the pop-up; the dialog result is ignored.
            window.ShowDialog();
        }

        public static void Confirm(IConfirmation confirmation, ContentControl owner = null)
        {
            if (confirmation == null)
                throw new ArgumentNullException("confirmation");

            var window = new PopupWindow
            {
                Style = ResourceHelper.GetResource<Style>(SmallPopupWindowStyle),
                Owner = owner != null ? Window.GetWindow(owner) : null,
                WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner,
                PopupContent = new PopupContent
                {
                    Content = WrapContent(confirmation.Content),
                    IconContent = ResourceHelper.GetResource<object>(ConfirmationIconContent)
                },
                Title = confirmation.Title ?? "Confirm"
            };

            // ShowDialog returns a nullable bool and GetValueOrDefault turns null into false, so
            // Confirmed is true only when the dialog result is true.
            confirmation.Confirmed = window.ShowDialog().GetValueOrDefault();
        }

        /// <summary>
        /// Plain strings get the text data template, and a list of inlines (a message with a link)
        /// is shown as text with them. Any other content, including null, is shown unchanged.
        /// </summary>
        private static object WrapContent(object content)
        {
            // A string such as "Saved." is placed in a ContentControl whose template comes from
            // TextContentDataTemplate, so every text dialog is laid out the same way.
            if (content is string)
            {
                return new ContentControl
                {
                    Content = content,
                    ContentTemplate = ResourceHelper.GetResource<DataTemplate>(TextContentDataTemplate)
                };
            }

            // Example: a list holding a Run of text followed by a Hyperlink becomes one wrapping
            // TextBlock that shows both in that order.
            if (content is IEnumerable<Inline> inlines)
            {
                var text = new TextBlock { TextWrapping = TextWrapping.Wrap };
                text.Inlines.AddRange(inlines);
                return text;
            }

            return content;
        }


        #region Nested type: PopupContent

        /// <summary>
        /// Represents the pop-up window content model.
        /// </summary>
        public class PopupContent : Freezable
        {
            /// <summary>
            /// Registered without metadata, so both values stay null until Alert or Confirm sets
            /// them.
            /// </summary>
            public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(PopupContent));
            public static readonly DependencyProperty IconContentProperty = DependencyProperty.Register("IconContent", typeof(object), typeof(PopupContent));

            public object Content
            {
                get { return GetValue(ContentProperty); }
                set { SetValue(ContentProperty, value); }
            }

            public object IconContent
            {
                get { return GetValue(IconContentProperty); }
                set { SetValue(IconContentProperty, value); }
            }

            /// <summary>
            /// Freezable requires this override; it supplies the blank instance that WPF fills when
            /// a PopupContent is cloned.
            /// </summary>
            protected override Freezable CreateInstanceCore()
            {
                return new PopupContent();
            }
        }

        #endregion Nested type: PopupContent

        /// <summary>
        /// Must track the location of Dialogs.xaml in the Talbevia assembly.
        /// </summary>
        private static readonly Uri DefaultResourceDictionarySource = new Uri("/Talbevia;component/Resources/Dialogs.xaml", UriKind.RelativeOrAbsolute);
    }
}
