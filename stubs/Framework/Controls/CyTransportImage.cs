// Stand-in for the maker's transport framework: the images of channels and targets, blank
// placeholders drawn in code.
using System.Drawing;

namespace NorleNo.Common.Transport
{
    /// <summary>One 16x16 image in the transport image strip.</summary>
    public sealed class CyTransportImage
    {
        private const int SIZE = 16;
        private static readonly Bitmap s_strip = CreateStrip();

        public static readonly CyTransportImage DebugChannel = new CyTransportImage(0);
        public static readonly CyTransportImage DebugTarget = new CyTransportImage(1);

        private CyTransportImage(int index)
        {
            Index = index;
        }

        /// <summary>Position of this image in the strip.</summary>
        public int Index { get; private set; }

        /// <summary>The strip holding this image, SIZE pixels high, for ImageList.Images.AddStrip.</summary>
        public Image ImageList { get { return s_strip; } }

        /// <summary>Channel: an outlined square; target: an outlined circle.</summary>
        private static Bitmap CreateStrip()
        {
            Bitmap strip = new Bitmap(2 * SIZE, SIZE);
            using (Graphics g = Graphics.FromImage(strip))
            {
                g.DrawRectangle(Pens.Gray, 2, 2, SIZE - 5, SIZE - 5);
                g.DrawEllipse(Pens.Gray, SIZE + 2, 2, SIZE - 5, SIZE - 5);
            }
            return strip;
        }
    }
}
