/*
 * Holds one placeholder token constant for a field title; the class keeps no state and has no
 * behaviour of its own.
 */
namespace Jalvitor.OrgChart.Configuration
{
    internal class FieldTemplates
    {
        #region Constants

        /// <summary>
        /// The field title placeholder
        /// </summary>
        public const string FieldTitlePlaceholder = "{FieldTitle}";

        #endregion Constants
        #region Class Members

        /// <summary>
        /// Does nothing; the constant is reached through the type, so no instance is needed.
        /// </summary>
        public FieldTemplates()
        {
        }

        #endregion Class Members
    }
}
