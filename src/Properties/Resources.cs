/*
 * Hands out four arrow bitmaps; each property read builds a new Bitmap from a PNG embedded in the
 * assembly under the ＱCＷApp.Resources prefix.
 */
using System.Drawing;

namespace ＱCＷApp.Properties
{
    /// <summary>
    /// 数值框箭头图片，嵌入自 Resources 目录下的 PNG
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap Up_Enter { get { return Load("Up_Enter"); } }
        internal static Bitmap Up_Normal { get { return Load("Up_Normal"); } }
        internal static Bitmap Down_Enter { get { return Load("Down_Enter"); } }
        internal static Bitmap Down_Normal { get { return Load("Down_Normal"); } }

        private static Bitmap Load(string name)
        {
            // The name has to match an embedded file exactly, since an unknown one yields a null
            // stream.
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("ＱCＷApp.Resources." + name + ".png"));
        }
    }
}
