/*
 * Builds QR code bitmaps for COM clients and saves them as BMP files. A caller sets the text and
 * an error-correction letter through write-only properties, then calls CreateQRCodeAT to render a
 * black-on-white bitmap. That bitmap goes to SaveToFileBMP, which can rescale it to a physical
 * size before writing.
 */
using QRCoder;
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace TalreRo
{
    [ProgId("cylefen.Qr")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class QRCodeMaker
    {
        public string Version = "1";
        /// <summary>
        /// Must be set before CreateQRCodeAT is called; a null value throws when its Length is
        /// read.
        /// </summary>
        private string _stringToEncode;
        private string _eccLevel;

        public string StringToEncode { set { _stringToEncode = value; } }
        public string GetStringToEncode { get { return _stringToEncode; } }
        public string EccLevel  { set { _eccLevel = value; } }
        public string GetEccLevel2  { get { return _eccLevel; } }

        private QRCodeGenerator.ECCLevel GetEccLevel()
        {
            // The match ignores case, and null, empty or any other text falls back to M, so "h"
            // gives H and "X" gives M.
            switch ((_eccLevel ?? string.Empty).ToUpper())
            {
                case "M":
                    return QRCodeGenerator.ECCLevel.M;
                case "Q":
                    return QRCodeGenerator.ECCLevel.Q;
                case "H":
                    return QRCodeGenerator.ECCLevel.H;
                case "L":
                    return QRCodeGenerator.ECCLevel.L;
                default:
                    return QRCodeGenerator.ECCLevel.M;
            }
        }

        public Bitmap CreateQRCodeAT(int pixelPerModule)
        {
            Bitmap bmp;

            using (QRCodeGenerator qrGenerator = new QRCodeGenerator())
            {
                // Texts shorter than 180 characters are pinned to version 9 so short codes keep
                // one fixed module grid, where version 9 holds them at the level; -1 leaves the version to QRCoder.
                int ForceVerNo = (_stringToEncode.Length < 180 && qrGenerator.CreateQrCode(_stringToEncode, GetEccLevel()).Version <= 9) ? 9 : -1;
                using (QRCodeData qrCodeData = qrGenerator.CreateQrCode(_stringToEncode, GetEccLevel(), false, false, QRCodeGenerator.EciMode.Default, ForceVerNo))
                {
                    using (QRCode qrCode = new QRCode(qrCodeData))
                    {
                        // Each module is drawn as pixelPerModule square pixels with no quiet-zone
                        // border; for example, version 9 (53 modules) at 4 gives a 212-pixel
                        // bitmap.
                        bmp = qrCode.GetGraphic(pixelPerModule, "black", "white", false);
                    }
                }
            }
            return bmp;

        }

        public void SaveToFileBMP(Bitmap qrcode, string filePath, double codeSize)
        {
            // The resolution the bitmap is drawn at: libgdiplus reports 0 dpi for a new bitmap itself.
            float dpi;
            using (Graphics g = Graphics.FromImage(qrcode)) dpi = g.DpiX;
            int Pixel = Cm2Pixel(codeSize, dpi);
            Bitmap bmp;
            // A codeSize of 0 saves the bitmap unscaled; any other value resizes it to a Pixel by
            // Pixel square.
            if (codeSize != 0)
                bmp = new Bitmap(qrcode, Pixel, Pixel);
            else
                bmp = qrcode;

            bmp.Save(filePath, System.Drawing.Imaging.ImageFormat.Bmp);
            // Only the resized copy is disposed here; the caller still owns qrcode.
            if (bmp != qrcode)
                bmp.Dispose();

        }

        private int Cm2Pixel(Double codeSize, float horizontalResolution)
        {

            Double cm2inch = 0.3937007874016;
            // At 96 dpi, a codeSize of 500 gives 96 × 0.3937 × 500 / 100 ≈ 188.98, which rounds to
            // 189.
            Double Pixel = horizontalResolution * cm2inch * codeSize / 100;
            // Math.Round with no mode rounds midpoint values to the nearest even integer.
            Pixel = Math.Round(Pixel, 0);
            return Convert.ToInt32(Pixel);
        }

    }

}
