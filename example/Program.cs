using System;
using System.Drawing;
using TalreRo;

// Plays a COM client's part: what a script would do with CreateObject("cylefen.Qr").
// Arguments: text, level, pixels per module, path, codeSize.
class Program
{
    static void Main(string[] args)
    {
        QRCodeMaker qr = new QRCodeMaker();
        qr.StringToEncode = args[0];
        qr.EccLevel = args[1];
        Console.WriteLine("Text: " + qr.GetStringToEncode + ", level: " + qr.GetEccLevel2);
        Bitmap bitmap = qr.CreateQRCodeAT(int.Parse(args[2]));
        qr.SaveToFileBMP(bitmap, args[3], double.Parse(args[4]));
        using (Image saved = Image.FromFile(args[3]))
            Console.WriteLine("Saved " + args[3] + ", " + saved.Width + "x" + saved.Height + " pixels");
    }
}
