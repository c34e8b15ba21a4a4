// Stand-in for the ImageCircle.Forms.Plugin package: CircleImage is an Image (not cropped to a circle here).
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
    }
}
