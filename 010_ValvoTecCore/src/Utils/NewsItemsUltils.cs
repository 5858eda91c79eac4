/*
 * Holds the display data for a news window: texts, icon paths, visibility flags and the actions
 * behind its link and button. The constructor sets each visibility flag from whether the matching
 * text is non-blank or the matching icon type is not Empty. It stores actions only for elements
 * that will be shown. The other settable properties, such as the two commands and the don't-show
 * flag, keep their defaults for other code to fill.
 */
using System;
using System.Windows.Input;

namespace ValvoTec.Core.Utils
{
    public class NewsItemsUltils
    {
        public NewsItemsUltils(string header, string windowTitle, string bodyTitle, ValvoTec.Core.Enums.NewsIconType newsIcon, string slogan, string description, ValvoTec.Core.Enums.NewsIconType linkImage, string linkContent, Action linkAction, string buttonContent, Action buttonAction, Action<object> toggleAction, bool closesWindow)
        {
            Header = header;
            ClosesWindow = closesWindow;
            BodyTitle = bodyTitle;
            IsNewsIconVisible = (newsIcon != ValvoTec.Core.Enums.NewsIconType.Empty);
            Slogan = slogan;
            Description = description;
            LinkContent = linkContent;
            ButtonContent = buttonContent;
            WindowTitle = windowTitle;
            IsSloganVisible = !string.IsNullOrWhiteSpace(slogan);
            IsLinkImageVisible = (linkImage != ValvoTec.Core.Enums.NewsIconType.Empty);
            IsLinkVisible = !string.IsNullOrWhiteSpace(linkContent);
            IsButtonVisible = !string.IsNullOrWhiteSpace(buttonContent);
            // Actions for hidden elements stay null, so a link action passed with blank link text
            // is dropped. The toggle action goes with the button and is kept only when button text
            // is present.
            if (IsLinkVisible)
            {
                LinkAction = linkAction;
            }
            if (IsButtonVisible)
            {
                ButtonAction = buttonAction;
                ToggleAction = toggleAction;
            }
            if (IsNewsIconVisible)
            {
                // Maps the icon type to a relative image path. An icon type other than Empty,
                // Video or Register is still marked visible but gets an empty path.
                switch (newsIcon)
                {
                    case ValvoTec.Core.Enums.NewsIconType.Video:
                        this.NewsIconPath = "../Images/icon-video-white.png";
                        break;
                    case ValvoTec.Core.Enums.NewsIconType.Register:
                        this.NewsIconPath = "../Images/icon-register-white.png";
                        break;
                    default:
                        this.NewsIconPath = "";
                        break;
                }
            }
            // Uses the same icon mapping for the link image.
            if (IsLinkImageVisible)
            {
                switch (linkImage)
                {
                    case ValvoTec.Core.Enums.NewsIconType.Video:
                        this.LinkImage = "../Images/icon-video-white.png";
                        break;
                    case ValvoTec.Core.Enums.NewsIconType.Register:
                        this.LinkImage = "../Images/icon-register-white.png";
                        break;
                    default:
                        this.LinkImage = "";
                        break;
                }
            }
        }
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
        /// <summary>
        /// Not set by the constructor, so it starts false.
        /// </summary>
        public bool IsCheckDontShow { get; set; }
        public bool ClosesWindow { get; set; }
        public Action LinkAction { get; set; }
        public Action ButtonAction { get; set; }
        public Action<object> ToggleAction { get; set; }
        public ICommand LinkCommand { get; set; }
        public ICommand ButtonCommand { get; set; }
    }
}
