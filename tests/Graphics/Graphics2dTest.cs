/*
 * Draws one frame through the game's 2D layer onto the XNA back buffer, then reads single pixels
 * back to check that a fill and a line of text both stop at the clip edge and that the text
 * follows the transform. Setup runs in this order: create the device, initialize ICGraphics, then
 * initialize ICGraphics2d.
 */
using System.Collections.Generic;
using com.zenmetor.shared;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using XnaColor = Microsoft.Xna.Framework.Color;

namespace Tests.Graphics
{
    public class Graphics2dTest
    {
        // A screen-sized frame: a red rectangle and a line of text, both cut by the clip at x = 400.
        [Fact]
        public void FilledRectangleAndTextLandOnTheBackBufferInsideTheClip()
        {
            using (CApplet applet = new CApplet(() => null, () => null))
            {
                ((IGraphicsDeviceManager)applet.GraphicsMgrXNA).CreateDevice();
                GraphicsDevice device = applet.GraphicsDevice;
                Assert.True(ICGraphics.GetInstance().Initialize());
                ICGraphics2d g = ICGraphics2d.GetInstance();
                g.Initialize();
                device.Clear(XnaColor.Black);

                // a font of one glyph, 'A': a solid 6x10 block
                Texture2D glyphs = new Texture2D(device, 6, 10);
                XnaColor[] white = new XnaColor[60];
                for (int i = 0; i < white.Length; i++)
                    white[i] = XnaColor.White;
                glyphs.SetData(white);
                // The kerning vector (0, 6, 0) gives the glyph no side bearings and a 6-pixel
                // advance, so four 'A's measure 4 × 6 = 24. The line spacing is 12 and the
                // character spacing 0.
                SpriteFont spriteFont = new SpriteFont(glyphs, new List<Rectangle> { new Rectangle(0, 0, 6, 10) },
                    new List<Rectangle> { new Rectangle(0, 0, 6, 10) }, new List<char> { 'A' }, 12, 0f,
                    new List<Vector3> { new Vector3(0, 6, 0) }, null);
                CFont font = new CFont(spriteFont, XnaColor.White);

                g.SetClip(0, 0, 400, 480);
                // The asserts treat the last two arguments as the far corner, excluded: red ends
                // at y = 199 and y = 200 is black, while the clip cuts the 700 edge to x = 399.
                CDrawUtil.FillRect(100, 100, 700, 200, 0xFFFF0000u);
                g.PushTransform();
                // The 10-pixel shift, given in fixed point, moves the text from x = 380 to 390.
                // The glyphs then cover x 390..413 and y 300..309, and the clip keeps x 390..399.
                // So 392 and 399 are white, 389 is left of the text and 405 is clipped.
                g.Translate(CMathFixed.Int32ToFixed(10), 0);
                font.PaintText("AAAA", -1, 380, 300);
                g.PopTransform();
                // The frame is ended before the back buffer is read back.
                ICGraphics.GetInstance().SwapBuffers();
                g.RenderEnd();

                int width = device.PresentationParameters.BackBufferWidth;
                XnaColor[] pixels = new XnaColor[width * device.PresentationParameters.BackBufferHeight];
                device.GetBackBufferData(pixels);
                // Pixels are row-major: (x, y) is at y × width + x.
                XnaColor At(int x, int y) => pixels[y * width + x];

                Assert.Equal(24, font.MeasureTextWidth("AAAA"));
                Assert.Equal(XnaColor.Red, At(150, 150));
                Assert.Equal(XnaColor.Red, At(399, 199));
                Assert.Equal(XnaColor.Black, At(400, 150));
                Assert.Equal(XnaColor.Black, At(150, 200));
                Assert.Equal(XnaColor.White, At(392, 305));
                Assert.Equal(XnaColor.White, At(399, 309));
                Assert.Equal(XnaColor.Black, At(389, 305));
                Assert.Equal(XnaColor.Black, At(405, 305));
            }
        }
    }
}
