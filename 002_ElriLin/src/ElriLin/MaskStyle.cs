/*
 * Declares an enum with two values: All and AlphaNumericOnly.
 */
using System.Windows.Forms;

namespace ElriLin
{
    public enum MaskStyle
    {
        /// <summary>
        /// Value zero, so it is the default for unset fields.
        /// </summary>
        All,
        AlphaNumericOnly
    }
}
