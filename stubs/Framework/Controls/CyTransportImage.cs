// Stand-in for the maker's transport framework: the images of channels and targets, blank
// placeholders.
using System.Drawing;

namespace NorleNo.Common.Transport
{
    /// <summary>One 16x16 image in the transport image strip.</summary>
    public sealed class CyTransportImage
    {
        private const int SIZE = 16;
        private static readonly Bitmap s_strip = new Bitmap(2 * SIZE, SIZE);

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
    }
}
