using System.Web.UI.WebControls;

namespace WebControlExtensions
{
    internal static class StyleExtensions
    {
        /// <summary>
        /// The helpers set or remove the same "display" key, so calling one after the other leaves
        /// the last call's value.
        /// </summary>
        public static void AddStyleProperty(this WebControl webControl)
        {
            webControl.Style.Add("display", "block");
        }

        public static void Hide(this WebControl webControl)
        {
            webControl.Style.Add("display", "none");
        }

        public static void RemoveStyleProperty(this WebControl webControl)
        {
            webControl.Style.Remove("display");
        }
    }
}
