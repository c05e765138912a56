/*
 * Checks QRCodeMaker only through its public members. Text and level go in through StringToEncode
 * and EccLevel, CreateQRCodeAT draws a bitmap, and each test judges the result by its size, its
 * pixels or its BMP bytes. Every test builds fresh makers, so no state carries between tests.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using TalreRo;
using Xunit;

public class QRCodeMakerTests
{
    static Bitmap Create(string text, string level, int pixelPerModule)
    {
        QRCodeMaker maker = new QRCodeMaker();
        maker.StringToEncode = text;
        maker.EccLevel = level;
        return maker.CreateQRCodeAT(pixelPerModule);
    }

    /// <summary>
    /// Encodes a fixed text at one pixel per module and returns the whole BMP file, so two levels
    /// compare as complete images.
    /// </summary>
    static byte[] Draw(string level)
    {
        using (Bitmap bmp = Create("level test", level, 1))
        using (MemoryStream stream = new MemoryStream())
        {
            bmp.Save(stream, ImageFormat.Bmp);
            return stream.ToArray();
        }
    }

    [Fact]
    public void ValuesAreReadBackUnderTheirOtherNames()
    {
        QRCodeMaker maker = new QRCodeMaker();
        maker.StringToEncode = "text";
        maker.EccLevel = "q";
        Assert.Equal("text", maker.GetStringToEncode);
        Assert.Equal("q", maker.GetEccLevel2);
    }

    [Fact]
    public void ShortTextsArePinnedToVersion9AndLongOnesAreNot()
    {
        using (Bitmap bmp = Create("Hello", "M", 2))
        {
            // Version 9 has 53 modules per side, so 2 pixels each gives 106, and the black corner
            // shows no white margin.
            Assert.Equal(106, bmp.Width);
            Assert.Equal(106, bmp.Height);
            Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(0, 0).ToArgb());
        }
        // Both long texts exceed version 9's capacity at their level, so the symbol must grow.
        using (Bitmap bmp = Create(new string('A', 200), "M", 2))
            Assert.NotEqual(106, bmp.Width);
        using (Bitmap bmp = Create(new string('a', 150), "H", 2))
            Assert.NotEqual(106, bmp.Width);
    }

    [Fact]
    public void LevelIgnoresCaseAndFallsBackToM()
    {
        Assert.Equal(Draw("Q"), Draw("q"));
        // Null, empty and unknown levels must all draw exactly what M draws.
        Assert.Equal(Draw("M"), Draw(null));
        Assert.Equal(Draw("M"), Draw(""));
        Assert.Equal(Draw("M"), Draw("X"));
        Assert.NotEqual(Draw("M"), Draw("H"));
    }

    [Theory]
    [InlineData(0, 106)]
    [InlineData(500, 189)]
    public void SaveWritesABmpOfTheGivenSize(double codeSize, int pixels)
    {
        // The file name includes codeSize, so each theory case writes its own file.
        string path = Path.Combine(Path.GetTempPath(), "qr" + codeSize + ".bmp");
        using (Bitmap bmp = Create("Hello", "Q", 2))
            new QRCodeMaker().SaveToFileBMP(bmp, path, codeSize);
        using (Image saved = Image.FromFile(path))
        {
            Assert.Equal(ImageFormat.Bmp, saved.RawFormat);
            Assert.Equal(pixels, saved.Width);
            Assert.Equal(pixels, saved.Height);
        }
    }
}
