// Stand-in for System.Windows.Forms.MessageBox: Windows Forms does not exist for .NET on
// Linux, and MonoGame needs .NET 6 or later, so Mono's Windows Forms can't be used either.
// Show writes the caption and the text to standard error instead of opening a dialog.
namespace System.Windows.Forms
{
    public enum MessageBoxButtons { OK }

    public enum MessageBoxIcon { Hand }

    public enum MessageBoxDefaultButton { Button1 }

    public enum MessageBoxOptions { ServiceNotification }

    public static class MessageBox
    {
        public static void Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
            MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
        {
            Console.Error.WriteLine(caption);
            Console.Error.WriteLine(text);
        }
    }
}
