/*
 * Stores a fixed width and height with value equality, a matching hash and a "W x H" label.
 */
namespace Bririnia.Gimbal
{
    /// <summary>
    /// A screen resolution; two modes are equal when both sizes match.
    /// </summary>
    public sealed class ScreenMode
    {
        public ScreenMode(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public override bool Equals(object obj)
        {
            ScreenMode other = obj as ScreenMode;
            return other != null && other.Width == Width && other.Height == Height;
        }

        public override int GetHashCode()
        {
            // Equal sizes give equal hashes; e.g. 1920 × 1080 gives 1920 × 65536 + 1080 =
            // 125830200.
            return Width * 65536 + Height;
        }

        public override string ToString()
        {
            return Width + " x " + Height;
        }
    }
}
