/*
 * Checks STExpressionResolver against the Resolver sample. An address is the variable's base
 * address plus the offsets of array indexes and members, and a type is that of the element or
 * member reached. An unknown name, a bad index or a malformed expression must come back invalid
 * with address zero. The last test exports a small bitmap and checks the palette-index rows
 * written to the cpv file.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using ObleDex.Classes;
using ObleDex.Forms;
using Xunit;

namespace ObleDex.Tests
{
    public class ResolverTests : WindowTests
    {
        private static STExpressionResolver Resolver()
        {
            // Each call opens the sample again, so no resolver state is shared between tests.
            return App.OpenSample("Resolver").Project.ExpressionResolver;
        }

        [Fact]
        public void AddressesAddMemberAndIndexOffsetsToTheDcpAddress()
        {
            STExpressionResolver resolver = Resolver();

            Assert.Equal(0x0003u, resolver.GetExpressionAddress("speed").addr);
            // LEVELS[2] lies two two-byte elements past the base 0x0030.
            Assert.Equal(0x0030u + 2 * 2, resolver.GetExpressionAddress("LEVELS[2]").addr);
            // Row-major: [1..3, 1..4] of INT, so [2,3] is (1 * 4 + 2) elements in.
            Assert.Equal(0x0050u + (1 * 4 + 2) * 2, resolver.GetExpressionAddress("MATRIX[2,3]").addr);
            Assert.Equal(0x0070u + 3, resolver.GetExpressionAddress("MOTOR.CURRENT").addr);
            // An index offset and a member offset add up: 7 for the array element and 1 for SPEED
            // inside it.
            Assert.Equal(0x0080u + 7 + 1, resolver.GetExpressionAddress("MOTORS[2].SPEED").addr);
            // Nested members add their offsets in turn: 2 for DRIVE, then 3 for CURRENT.
            Assert.Equal(0x00A0u + 2 + 3, resolver.GetExpressionAddress("LINE.DRIVE.CURRENT").addr);
        }

        [Fact]
        public void TypesAreThoseOfTheMemberOrArrayElement()
        {
            STExpressionResolver resolver = Resolver();

            Assert.Equal("INT", resolver.GetExpressionType("MATRIX[1,1]"));
            Assert.Equal("REAL", resolver.GetExpressionType("MOTORS[4].CURRENT"));
            Assert.Equal("BOOL", resolver.GetExpressionType("LINE.DRIVE.RUNNING"));
            // A STRING is reported with its length in this "?STRING?20" form, and an unknown name
            // gives an empty string rather than an error.
            Assert.Equal("?STRING?20", resolver.GetExpressionType("MESSAGE"));
            Assert.Equal(string.Empty, resolver.GetExpressionType("NOPE"));
        }

        [Theory]
        [InlineData("NOPE")]
        [InlineData("MOTOR.NOPE")]
        [InlineData("LEVELS[10]")]
        [InlineData("LEVELS[speed]")]
        [InlineData("MOTOR.")]
        public void UnknownNamesBadIndexesAndMalformedExpressionsAreInvalid(string expression)
        {
            var address = Resolver().GetExpressionAddress(expression);

            Assert.False(address.valid);
            // An invalid result also zeroes the address, so no partly summed offset reaches a
            // caller.
            Assert.Equal(0u, address.addr);
        }

        [Fact]
        public void ExportedImagesArePaletteIndicesInRowsPaddedToFourBytes()
        {
            FormMain form = App.OpenSample("Image");
            string folder = Path.GetDirectoryName(form.Project.Path);
            // Width 5 gives rows of 5 index bytes, which the export pads to 8.
            using (var image = new Bitmap(5, 2, PixelFormat.Format24bppRgb))
            {
                for (int x = 0; x < 5; x++)
                {
                    image.SetPixel(x, 0, Color.FromArgb(255, 0, 0));
                    image.SetPixel(x, 1, Color.FromArgb(30, 30, 30));
                }
                image.Save(Path.Combine(folder, "small.bmp"), ImageFormat.Bmp);
            }
            // The image parameter holds a file name relative to the project folder, where the
            // bitmap was just saved.
            form.Project.Displays[0].Elements.First(e => e.Name == "Image").Parameters[0].MappedValue = "small.bmp";

            App.Call(form, "MnuProjectExport_Click", null, System.EventArgs.Empty);

            // Red is palette index 180; (30,30,30) is nearest to (51,51,51), index 43.
            byte[] cpv = File.ReadAllBytes(Path.ChangeExtension(Program.__projectFilePath, "cpv"));
            // The bytes 5, 0 and 2, 0 match the width and height, read as two-byte little-endian
            // values. Then come the top row as 5 bytes of 180 plus 3 zero bytes of padding, and
            // the second row as 5 bytes of 43 plus padding.
            Assert.True(App.Contains(cpv, 5, 0, 2, 0, 180, 180, 180, 180, 180, 0, 0, 0, 43, 43, 43, 43, 43, 0, 0, 0));
        }
    }
}
