/*
 * Shared app palette of Xamarin.Forms colours, each built once from a hex string: blues, grays, a
 * yellow, pinks, black and white.
 */
using Xamarin.Forms;

namespace RallaTec.Common
{
    public class Colors
    {
        /// <summary>
        /// These fields are static but not readonly, so any code can reassign one, and later
        /// readers see the new colour.
        /// </summary>
        public static Color AppVeryDarkBlueColor = Color.FromHex("#092b69");
        public static Color AppDarkBlueColor = Color.FromHex("#0a4499");
        public static Color AppLightBlueColor = Color.FromHex("#1e83f7");
        public static Color AppMenuBgBlueColor = Color.FromHex("#1c7ce9");

        public static Color AppDarkGrayColor = Color.FromHex("#3a3a3a");
        public static Color AppGrayColor = Color.FromHex("#7c7c7c");
        public static Color AppLightGrayColor = Color.FromHex("#d9d9d9");
        public static Color AppNormalGrayColor = Color.FromHex("#9b9b9b");
        
        public static Color AppYellowColor = Color.FromHex("#edab34");
        public static Color AppPinkColor = Color.FromHex("#fc2852");
        public static Color AppDarkPinkColor = Color.FromHex("#cd3d5a");

        public static Color AppBlackColor = Color.FromHex("#000000");
        public static Color AppWhiteColor = Color.FromHex("#FFFFFF");
    }
}
