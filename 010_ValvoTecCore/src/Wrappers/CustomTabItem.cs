/*
 * Holds the text, images, actions and commands shown by one tab of a news-style window. The long
 * constructor derives every visibility flag from its inputs and maps icon enums to image paths.
 * The parameterless one leaves everything at its default for property-by-property setup. Neither
 * constructor sets the ICommand properties.
 */
using ValvoTec.Core.Enums;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValvoTec.Core.Wrappers
{
    public class CustomTabItem
    {
        public string Header { get; set; }

        public string BodyTitle { get; set; }

        public string NewsIconPath { get; set; }

        public bool IsNewsIconVisible { get; set; }

        public string Slogan { get; set; }

        public string Description { get; set; }

        public string LinkContent { get; set; }

        public string ButtonContent { get; set; }

        public string WindowTitle { get; set; }

        public string LinkImage { get; set; }

        public bool IsSloganVisible { get; set; }

        public bool IsLinkImageVisible { get; set; }

        public bool IsLinkVisible { get; set; }

        public bool IsButtonVisible { get; set; }

        public bool IsCheckDontShow { get; set; }

        public bool ClosesWindow { get; set; }

        public Action LinkAction { get; set; }

        public Action ButtonAction { get; set; }

        public Action<Object> ToggleAction { get; set; }

        public ICommand LinkCommand { get; set; }

        public ICommand ButtonCommand { get; set; }

        public ICommand ToggleCommand { get; set; }

        public CustomTabItem()
        {

        }

        /// <summary>
        /// Visibility follows content: a text is shown only when it isn't null or whitespace, and
        /// an icon only when it isn't Empty. Actions are kept only for visible parts, so linkAction
        /// is dropped when linkContent is blank. Both buttonAction and toggleAction are dropped
        /// when buttonContent is blank. Example: buttonContent "" with a toggleAction gives
        /// IsButtonVisible false and ToggleAction null.
        /// </summary>
        public CustomTabItem(string header, string windowTitle, string bodyTitle, NewsIconType newsIcon, string slogan, string description, NewsIconType linkImage, string linkContent, Action linkAction, string buttonContent, Action buttonAction, Action<Object> toggleAction, bool closesWindow)
        {
            this.Header = header;
            this.ClosesWindow = closesWindow;
            this.BodyTitle = bodyTitle;
            this.IsNewsIconVisible = newsIcon != NewsIconType.Empty;
            this.Slogan = slogan;
            this.Description = description;
            this.LinkContent = linkContent;
            this.ButtonContent = buttonContent;
            this.WindowTitle = windowTitle;
            this.IsSloganVisible = !String.IsNullOrWhiteSpace(slogan);
            this.IsLinkImageVisible = linkImage != NewsIconType.Empty;
            this.IsLinkVisible = !String.IsNullOrWhiteSpace(linkContent);
            this.IsButtonVisible = !String.IsNullOrWhiteSpace(buttonContent);
            if (this.IsLinkVisible)
            {
                this.LinkAction = linkAction;
            }

            if (this.IsButtonVisible)
            {
                this.ButtonAction = buttonAction;
                this.ToggleAction = toggleAction;
            }

            // Register and Video map to fixed relative image paths; any other non-Empty icon
            // leaves an empty path while IsNewsIconVisible stays true.
            if (this.IsNewsIconVisible)
            {
                switch (newsIcon)
                {
                    case NewsIconType.Register:
                        this.NewsIconPath = "../Images/icon-register-white.png";
                        break;
                    case NewsIconType.Video:
                        this.NewsIconPath = "../Images/icon-video-white.png";
                        break;
                    default:
                        this.NewsIconPath = "";
                        break;
                }
            }

            // Same mapping for the link image; when linkImage is Empty, LinkImage stays null
            // rather than empty.
            if (this.IsLinkImageVisible)
            {
                switch (linkImage)
                {
                    case NewsIconType.Register:
                        this.LinkImage = "../Images/icon-register-white.png";
                        break;
                    case NewsIconType.Video:
                        this.LinkImage = "../Images/icon-video-white.png";
                        break;
                    default:
                        this.LinkImage = "";
                        break;
                }
            }
        }
    }
}
