/*
 * Key strings for the screen-saver settings; each matches a property name of the Settings class,
 * so the keys can index it by name.
 */
using System.Windows.Forms;

namespace Garvoria.ePad.ePadVision
{
    class DataTypes
    {
        public DataTypes()
        {
        }
    }

    struct ScreenSaverSettingKeys
    {
        public static string Enable { get { return "SSEnable"; } }
        public static string Timeout { get { return "SSTimeout"; } }
        public static string Interval { get { return "SSInterval"; } }
        public static string Mode { get { return "SSMode"; } }
        public static string Images { get { return "SSImages"; } }
    }

}
