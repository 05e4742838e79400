/*
 * Wraps the program's SDL window and its fixed-function OpenGL state in one static class. Start
 * opens the window and context, Update presents each frame and measures the frame rate, and
 * Init2D/Init3D push projection setups that Stop2D/Stop3D pop again. The class keeps copies of the
 * current and previous modelview-projection, turns the current one into six frustum planes for
 * sphere and box culling, and builds planar shadow matrices. An optional off-screen path, enabled
 * by the OpenGL2 option, renders into a texture, saves its depth, and shrinks and blurs the image
 * through screen-space copies. The remaining methods are immediate-mode 2D drawing helpers that
 * set, and mostly reset, their own colour and blending state, and most calls need the GL context
 * that Start creates.
 */
using System;
using Tao.OpenGl;
using Tao.Sdl;
using System.Drawing;
using System.Drawing.Imaging;
using Gl = Tao.OpenGl.Gl;
using Glu = Tao.OpenGl.Glu;

namespace Utility.Graphics
{
    /// <summary>
    /// All members are static, so the class acts as one shared graphics state for the whole
    /// program.
    /// </summary>
    public class OpenGL
    {
        // Variables
        private static IntPtr surfacePtr;
        /// <summary>
        /// The width of the screen
        /// </summary>
        private static int width;
        /// <summary>
        /// The height of the screen
        /// </summary>
        private static int height;
        /// <summary>
        /// The BitsPerPixel value of the screen
        /// </summary>
        private static int bpp;
        /// <summary>
        /// Sets VSync on or off
        /// </summary>
        private static bool vsync;
        /// <summary>
        /// Sets the program to be in a fullscreeen
        /// state or a windowed state
        /// </summary>
        private static bool fullscreen;

        /// <summary>
        /// Column-major 4x4 matrices as OpenGL returns them, so indices 0 to 3 are the first
        /// column; CalculateModelViewProjection fills modelview and projection from the live GL
        /// state.
        /// </summary>
        public static float[] modelview = new float[16];
        public static float[] projection = new float[16];
        /// <summary>
        /// CalculateModelViewProjection replaces this with a new array each time, so a reference
        /// taken earlier keeps the older values.
        /// </summary>
        public static float[] modelviewprojection = new float[16];  // CURRENT frame
        /// <summary>
        /// Filled by LagModelviewProjection; calling that before CalculateModelViewProjection in a
        /// frame leaves this holding the previous frame's matrix.
        /// </summary>
        public static float[] prevModelviewProjection = new float[16];
        /// <summary>
        /// Set by InvertModelview, and becomes null whenever modelview is singular, because Invert
        /// returns null in that case.
        /// </summary>
        public static float[] invModelview = new float[16];
        public static float[] det = new float[16];

        // FBO related
        public static int [] surfaceFbo = null;
        /// <summary>
        /// Each handle array holds one GL name written by the Tao gen calls. Null means not yet
        /// created, and CreateFBO and StartFBO treat a null colourBuffer as the sign to build
        /// everything.
        /// </summary>
        public static int [] lowresColourBuffer = null;
        public static int [] hiresColourBuffer = null;
        public static int [] renderBuffer = null;
        public static int [] colourBuffer = null;
        public static int [] depthBuffer = null;
        /// <summary>
        /// CreateFBO reads these sizes when it allocates storage, so a change takes effect only
        /// after DestroyFBO followed by CreateFBO; StartFBO and StopFBO also use FBO_WIDTH and
        /// FBO_HEIGHT for the viewport and the depth copy.
        /// </summary>
        public static int FBO_WIDTH = 1024;
        public static int FBO_HEIGHT = 1024;
        /// <summary>
        /// Sizes of the two extra colour textures CreateFBO makes; they are not attached to the
        /// framebuffer and receive data only through glCopyTexImage2D copies.
        /// </summary>
        public static int FBO_LOWRES_WIDTH = 256;
        public static int FBO_LOWRES_HEIGHT = 256;
        public static int FBO_HIRES_WIDTH = 512;
        public static int FBO_HIRES_HEIGHT = 512;

        /// <summary>
        /// Works on the modelview captured by the last CalculateModelViewProjection, not on the
        /// live GL matrix.
        /// </summary>
        public static void InvertModelview()
        {
            invModelview = Invert(modelview);
        }

        // There's no real need for this, but it has some uses for
        // what we're ultimately making this for.
        public static Cricket.Utility.Maths.Vector3D[] plane = new Cricket.Utility.Maths.Vector3D[7];
        /// <summary>
        /// Slots in plane that SetFrustum fills; only indices 0 to 5 are written, so the seventh
        /// element of the array is never set here.
        /// </summary>
        public static int NEARP = 0;
        public static int FARP = 1;
        public static int BOTTOM = 2;
        public static int TOP = 3;
        public static int LEFT = 4;
        public static int RIGHT = 5;

        /// <summary>
        /// Reads both matrices from the live GL state, so the camera and projection must already be
        /// set for the frame. MultMatrix(modelview, projection) loads projection and multiplies by
        /// modelview, giving projection times modelview, which takes object coordinates straight to
        /// clip space.
        /// </summary>
        static public void CalculateModelViewProjection()
        {
            Gl.glGetFloatv(Gl.GL_MODELVIEW_MATRIX, modelview);
            Gl.glGetFloatv(Gl.GL_PROJECTION_MATRIX, projection);
            modelviewprojection = MultMatrix(modelview, projection);
        }

        static public void LagModelviewProjection()
        {
            // Copies values into the existing array rather than sharing the reference; sharing
            // would make it follow modelviewprojection only until the next replacement.
            for (int i = 0; i < 16; i++)
            {
                prevModelviewProjection[i] = modelviewprojection[i];
            }
        }

        // Invert a matrix
        public static float[] Invert(float[] m)
        {
            // Each inv entry below is a signed 3x3 minor (cofactor) of m, placed transposed, so
            // inv holds the adjugate; scaling it by one over the determinant gives the inverse.
            float[] inv = new float[16];

            inv[0] = m[5] * m[10] * m[15] - m[5] * m[11] * m[14] - m[9] * m[6] * m[15] + m[9] * m[7] * m[14] + m[13] * m[6] * m[11] - m[13] * m[7] * m[10];
            inv[4] = -m[4] * m[10] * m[15] + m[4] * m[11] * m[14] + m[8] * m[6] * m[15] - m[8] * m[7] * m[14] - m[12] * m[6] * m[11] + m[12] * m[7] * m[10];
            inv[8] = m[4] * m[9] * m[15] - m[4] * m[11] * m[13] - m[8] * m[5] * m[15] + m[8] * m[7] * m[13] + m[12] * m[5] * m[11] - m[12] * m[7] * m[9];
            inv[12] = -m[4] * m[9] * m[14] + m[4] * m[10] * m[13] + m[8] * m[5] * m[14] - m[8] * m[6] * m[13] - m[12] * m[5] * m[10] + m[12] * m[6] * m[9];
            inv[1] = -m[1] * m[10] * m[15] + m[1] * m[11] * m[14] + m[9] * m[2] * m[15] - m[9] * m[3] * m[14] - m[13] * m[2] * m[11] + m[13] * m[3] * m[10];
            inv[5] = m[0] * m[10] * m[15] - m[0] * m[11] * m[14] - m[8] * m[2] * m[15] + m[8] * m[3] * m[14] + m[12] * m[2] * m[11] - m[12] * m[3] * m[10];
            inv[9] = -m[0] * m[9] * m[15] + m[0] * m[11] * m[13] + m[8] * m[1] * m[15] - m[8] * m[3] * m[13] - m[12] * m[1] * m[11] + m[12] * m[3] * m[9];
            inv[13] = m[0] * m[9] * m[14] - m[0] * m[10] * m[13] - m[8] * m[1] * m[14] + m[8] * m[2] * m[13] + m[12] * m[1] * m[10] - m[12] * m[2] * m[9];
            inv[2] = m[1] * m[6] * m[15] - m[1] * m[7] * m[14] - m[5] * m[2] * m[15] + m[5] * m[3] * m[14] + m[13] * m[2] * m[7] - m[13] * m[3] * m[6];
            inv[6] = -m[0] * m[6] * m[15] + m[0] * m[7] * m[14] + m[4] * m[2] * m[15] - m[4] * m[3] * m[14] - m[12] * m[2] * m[7] + m[12] * m[3] * m[6];
            inv[10] = m[0] * m[5] * m[15] - m[0] * m[7] * m[13] - m[4] * m[1] * m[15] + m[4] * m[3] * m[13] + m[12] * m[1] * m[7] - m[12] * m[3] * m[5];
            inv[14] = -m[0] * m[5] * m[14] + m[0] * m[6] * m[13] + m[4] * m[1] * m[14] - m[4] * m[2] * m[13] - m[12] * m[1] * m[6] + m[12] * m[2] * m[5];
            inv[3] = -m[1] * m[6] * m[11] + m[1] * m[7] * m[10] + m[5] * m[2] * m[11] - m[5] * m[3] * m[10] - m[9] * m[2] * m[7] + m[9] * m[3] * m[6];
            inv[7] = m[0] * m[6] * m[11] - m[0] * m[7] * m[10] - m[4] * m[2] * m[11] + m[4] * m[3] * m[10] + m[8] * m[2] * m[7] - m[8] * m[3] * m[6];
            inv[11] = -m[0] * m[5] * m[11] + m[0] * m[7] * m[9] + m[4] * m[1] * m[11] - m[4] * m[3] * m[9] - m[8] * m[1] * m[7] + m[8] * m[3] * m[5];
            inv[15] = m[0] * m[5] * m[10] - m[0] * m[6] * m[9] - m[4] * m[1] * m[10] + m[4] * m[2] * m[9] + m[8] * m[1] * m[6] - m[8] * m[2] * m[5];

            int i;
            // Determinant expanded along m[0] to m[3], reusing the cofactors already computed in
            // inv[0], inv[4], inv[8] and inv[12]. For the identity matrix this gives 1, and the
            // result is the identity again.
            float det = m[0] * inv[0] + m[1] * inv[4] + m[2] * inv[8] + m[3] * inv[12];
            // Only an exact zero returns null; a nearly singular matrix passes and yields very
            // large entries. Callers receive null rather than an exception.
            if (det == 0) {
                return null;
            }

            // Taking the reciprocal once turns sixteen divisions into sixteen multiplications; a
            // determinant of 4 scales every cofactor by 0.25.
            det = 1.0f / det;

            for (i = 0; i < 16; i++) {
                inv[i] = inv[i] * det;
            }

            return inv;
        }

        /// <summary>
        /// Deletes every GL object CreateFBO made and nulls the handles. Calling it when nothing
        /// exists does nothing, because each delete is guarded by its null check.
        /// </summary>
        public static void DestroyFBO() {
            if (surfaceFbo != null)
                Gl.glDeleteFramebuffersEXT(1, surfaceFbo);
            if (renderBuffer != null)
                Gl.glDeleteRenderbuffersEXT(1, renderBuffer);

            if (colourBuffer != null)
                Gl.glDeleteTextures(1, colourBuffer);
            if (lowresColourBuffer != null)
                Gl.glDeleteTextures(1, lowresColourBuffer);
            if (hiresColourBuffer != null)
                Gl.glDeleteTextures(1, hiresColourBuffer);
            if (depthBuffer != null)
                Gl.glDeleteTextures(1, depthBuffer);

            // Nulling all six together keeps the colourBuffer null test in CreateFBO and StartFBO
            // in step with whether the objects exist.
            surfaceFbo = renderBuffer = colourBuffer = lowresColourBuffer = hiresColourBuffer = depthBuffer = null;
        }

        public static void CreateFBO() {
            // Without the OpenGL2 option nothing is created. Once colourBuffer is non-null, any
            // later call returns without change until DestroyFBO runs.
            if (Cricket.Main.GameObject.OptionsManager.Instance.OpenGL2 == false)
                return;

            if (colourBuffer == null) {
                surfaceFbo = new int[1];
                Gl.glGenFramebuffersEXT(1, surfaceFbo);
                // The framebuffer stays bound as the draw target until the attachments below are
                // made, because the attach calls act on the bound framebuffer.
                Gl.glBindFramebufferEXT(Gl.GL_DRAW_FRAMEBUFFER_EXT, surfaceFbo[0]);

                renderBuffer = new int[1];
                Gl.glGenRenderbuffersEXT(1, renderBuffer);
                Gl.glBindRenderbufferEXT(Gl.GL_RENDERBUFFER_EXT, renderBuffer[0]);
                // One packed depth-stencil renderbuffer serves as both the depth and the stencil
                // attachment further down.
                Gl.glRenderbufferStorageEXT(	    // Set Our Render Buffer Storage To 24 Bit Depth, 8 Bit Stencil
                    Gl.GL_RENDERBUFFER_EXT,			// We Want A Render Buffer
                    Gl.GL_DEPTH24_STENCIL8_EXT,		// We Want A Packed Depth/Stencil Component
                    OpenGL.FBO_WIDTH,	            // The Width Of The Render Buffer
                    OpenGL.FBO_HEIGHT);			    // The Height Of The Render Buffer

                colourBuffer = new int[1];			// Create One Texture
                Gl.glGenTextures(1, colourBuffer);	// Create The Texture
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, colourBuffer[0]);

                // Zero-filled upload data with four floats per texel: 1024 by 1024 gives 4,194,304
                // floats, which GL converts into 8-bit RGBA storage.
                float[] blank = new float[4 * FBO_WIDTH * FBO_HEIGHT];
                Gl.glTexImage2D(
                    Gl.GL_TEXTURE_2D,				// texture type
                    0,								// level
                    Gl.GL_RGBA8,				    // internal format (8 bits per channel)
                    FBO_WIDTH, FBO_HEIGHT,			// width and height
                    0,								// border
                    Gl.GL_RGBA, Gl.GL_FLOAT,		// how the data should be interpreted
                    blank);					    // and the data

                // Linear Filtering. Looks better than GL_NEAREST.
                Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
                Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);

                // The attachment takes the texture name, not the binding, so the texture can be
                // unbound first.
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);

                // The colour texture and the renderbuffer are the only attachments; the low-res,
                // hi-res and depth textures made below stay detached.
                Gl.glFramebufferTexture2DEXT(Gl.GL_DRAW_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT, Gl.GL_TEXTURE_2D, colourBuffer[0], 0);
                Gl.glFramebufferRenderbufferEXT(Gl.GL_DRAW_FRAMEBUFFER_EXT, Gl.GL_DEPTH_ATTACHMENT_EXT, Gl.GL_RENDERBUFFER_EXT, renderBuffer[0]);
                Gl.glFramebufferRenderbufferEXT(Gl.GL_DRAW_FRAMEBUFFER_EXT, Gl.GL_STENCIL_ATTACHMENT_EXT, Gl.GL_RENDERBUFFER_EXT, renderBuffer[0]);

                // Rebinds the window framebuffer so that creating the buffers does not leave later
                // drawing redirected.
                Gl.glBindFramebufferEXT(Gl.GL_DRAW_FRAMEBUFFER_EXT, 0);

                // LOW-RES COLOUR
                lowresColourBuffer = new int[1];			// Create One Texture
                Gl.glGenTextures(1, lowresColourBuffer);	// Create The Texture
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, lowresColourBuffer[0]);

                // Same pattern at 256 by 256, which needs 4 x 256 x 256 = 262,144 floats of zeros.
                blank = new float[4 * FBO_LOWRES_WIDTH * FBO_LOWRES_HEIGHT];
                Gl.glTexImage2D(
                    Gl.GL_TEXTURE_2D,				// texture type
                    0,								// level
                    Gl.GL_RGBA8,				    // internal format (8 bits per channel)
                    FBO_LOWRES_WIDTH, FBO_LOWRES_HEIGHT,			// width and height
                    0,								// border
                    Gl.GL_RGBA, Gl.GL_FLOAT,		// how the data should be interpreted
                    blank);					    // and the data

                // Linear Filtering. Looks better than GL_NEAREST.
                Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
                Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);

                Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);

                // HI-RES COLOUR
                hiresColourBuffer = new int[1];			// Create One Texture
                Gl.glGenTextures(1, hiresColourBuffer);	// Create The Texture
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, hiresColourBuffer[0]);

                // Same again at 512 by 512, which needs 1,048,576 floats.
                blank = new float[4 * FBO_HIRES_WIDTH * FBO_HIRES_HEIGHT];
                Gl.glTexImage2D(
                    Gl.GL_TEXTURE_2D,				// texture type
                    0,								// level
                    Gl.GL_RGBA8,				    // internal format (8 bits per channel)
                    FBO_HIRES_WIDTH, FBO_HIRES_HEIGHT,			// width and height
                    0,								// border
                    Gl.GL_RGBA, Gl.GL_FLOAT,		// how the data should be interpreted
                    blank);					    // and the data

                // Linear Filtering. Looks better than GL_NEAREST.
                Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
                Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);

                Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);

                // DEPTH
                depthBuffer = new int[1];			// Create One Texture
                Gl.glGenTextures(1, depthBuffer);	// Create The Texture
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, depthBuffer[0]);

                // Nearest filtering and edge clamping, because the texels hold depths rather than
                // colours; compare mode off means a shader sampling it reads the raw depth values.
                Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_NEAREST);
                Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_NEAREST);
                Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_S, Gl.GL_CLAMP_TO_EDGE);
                Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_T, Gl.GL_CLAMP_TO_EDGE);
                Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_COMPARE_MODE, Gl.GL_NONE);

                //Define texture formats
                blank = new float[4 * FBO_WIDTH * FBO_HEIGHT];
                Gl.glTexImage2D(
                    Gl.GL_TEXTURE_2D,
                    0,
                    Gl.GL_DEPTH_COMPONENT,  // Base internal format
                    FBO_WIDTH, FBO_HEIGHT,	// width and height
                    0,								// border
                    Gl.GL_DEPTH_COMPONENT,
                    Gl.GL_FLOAT,		// how the data should be interpreted
                    blank);					    // and the data

                Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);
            }
        }

        public static void StartFBO(bool clear = true) {
            // StartFBO, CreateFBO and StopFBO all return early without the OpenGL2 option, so a
            // start/stop pair stays balanced either way. RenderFBO, DownsampleFBO and the blur
            // methods have no such check and need colourBuffer to exist.
            if (Cricket.Main.GameObject.OptionsManager.Instance.OpenGL2 == false)
                return;

            // Buffers are created lazily on the first call, so no separate CreateFBO call is
            // needed before the first frame.
            if (colourBuffer == null)
                CreateFBO();

            int fbo = OpenGL.surfaceFbo[0];

            // Start rendering to FBO
            Gl.glBindFramebufferEXT(Gl.GL_DRAW_FRAMEBUFFER_EXT, fbo);
            // Sends fragment output to the colour texture; StopFBO sets GL_BACK_LEFT again.
            Gl.glDrawBuffers(1, new int[] { Gl.GL_COLOR_ATTACHMENT0_EXT });

            // Clear previous image
            if (clear == true)
                Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);

            // The viewport matches the off-screen texture size, not the window; StopFBO sets it
            // back to the window size.
            Gl.glViewport(0, 0, OpenGL.FBO_WIDTH, OpenGL.FBO_HEIGHT);
        }

        // H-BLUR!!!
        public static void ShaderBlurHorizontal(Resources.Textures.Shader shader, int srcTexture, int dstTexture, int width, int height) {
            // Runs one blur pass: draws srcTexture through the shader into the top-left width by
            // height area of the current draw target, then copies that area into dstTexture. It
            // expects Init2D's top-down projection and a read buffer the size of the window, since
            // the copy offset is computed from OpenGL.Height.
            shader.Start();
            // Uniform locations are looked up by name on every call; texture0 is set to 0 to match
            // the GL_TEXTURE0 unit bound below.
            int texture0Location = Gl.glGetUniformLocationARB(shader.programId, "texture0");
            int blurSizeLoc = Gl.glGetUniformLocationARB(shader.programId, "blurSize");
            Gl.glUniform1i(texture0Location, 0);
            // blurSize is one texel across in texture coordinates: a width of 256 gives 1/256,
            // about 0.0039.
            Gl.glUniform1f(blurSizeLoc, 1.0f / (float)width);

            Gl.glActiveTexture(Gl.GL_TEXTURE0);
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, srcTexture);

            Gl.glBegin(Gl.GL_QUADS);
            // Texture v runs from 1 at screen y 0 to 0 at the bottom, because Init2D puts y 0 at
            // the top while texture rows start at the bottom; the image therefore lands upright.
            Gl.glTexCoord2f(0.0f, 1.0f); Gl.glVertex2f(0, 0);
            Gl.glTexCoord2f(1.0f, 1.0f); Gl.glVertex2f(width, 0);
            Gl.glTexCoord2f(1.0f, 0.0f); Gl.glVertex2f(width, height);
            Gl.glTexCoord2f(0.0f, 0.0f); Gl.glVertex2f(0, height);
            Gl.glEnd();

            Gl.glDisable(Gl.GL_TEXTURE_2D);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);
            shader.Stop();

            Gl.glBindTexture(Gl.GL_TEXTURE_2D, dstTexture);
            // The width and height parameters hide the static fields, hence OpenGL.Height. GL
            // counts rows from the bottom, so the top-left area drawn above starts at row Height
            // minus height: a 768-row window and height 256 copy rows 512 to 767.
            Gl.glCopyTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA8, 0, OpenGL.Height - height, width, height, 0);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);
        }

        // V-BLUR!!!
        public static void ShaderBlurVertical(Resources.Textures.Shader shader, int srcTexture, int dstTexture, int width, int height) {
            // Same structure as the horizontal pass; only the step size differs.
            shader.Start();
            int texture0Location = Gl.glGetUniformLocationARB(shader.programId, "texture0");
            int blurSizeLoc = Gl.glGetUniformLocationARB(shader.programId, "blurSize");
            Gl.glUniform1i(texture0Location, 0);
            // The vertical step is one texel in height, so 1/256 for the low-res size and 1/512
            // for the hi-res one.
            Gl.glUniform1f(blurSizeLoc, 1.0f / (float)height);

            Gl.glActiveTexture(Gl.GL_TEXTURE0);
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, srcTexture);

            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2f(0.0f, 1.0f); Gl.glVertex2f(0, 0);
            Gl.glTexCoord2f(1.0f, 1.0f); Gl.glVertex2f(width, 0);
            Gl.glTexCoord2f(1.0f, 0.0f); Gl.glVertex2f(width, height);
            Gl.glTexCoord2f(0.0f, 0.0f); Gl.glVertex2f(0, height);
            Gl.glEnd();

            Gl.glDisable(Gl.GL_TEXTURE_2D);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);
            shader.Stop();

            Gl.glBindTexture(Gl.GL_TEXTURE_2D, dstTexture);
            // Uses the same copy region as the horizontal pass, so the two passes can alternate
            // between the low-res and hi-res textures or a pair of them.
            Gl.glCopyTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA8, 0, OpenGL.Height - height, width, height, 0);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);
        }

        /// <summary>
        /// Stretches the whole colour texture over the window in Init2D coordinates. Blending is
        /// turned off so the texture replaces what is on screen, and the colour is set to white so
        /// it does not tint the image; blending stays off afterwards.
        /// </summary>
        public static void RenderFBO() {
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, colourBuffer[0]);
            Gl.glColor4f(1, 1, 1, 1);
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2f(0, 1); Gl.glVertex2f(0, 0);
            Gl.glTexCoord2f(1, 1); Gl.glVertex2f(OpenGL.Width, 0);
            Gl.glTexCoord2f(1, 0); Gl.glVertex2f(OpenGL.Width, OpenGL.Height);
            Gl.glTexCoord2f(0, 0); Gl.glVertex2f(0, OpenGL.Height);
            Gl.glEnd();
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);
            Gl.glDisable(Gl.GL_TEXTURE_2D);
        }

        /// <summary>
        /// Draws the full colour texture into the top-left width by height corner, letting
        /// colourBuffer's linear filtering do the shrinking; 1024 down to 256 is a quarter on each
        /// axis. The result is then copied into buffer with the same row offset the blur passes
        /// use.
        /// </summary>
        public static void DownsampleFBO(int buffer, int width, int height) {
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, colourBuffer[0]);
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2f(0, 1); Gl.glVertex2f(0, 0);
            Gl.glTexCoord2f(1, 1); Gl.glVertex2f(width, 0);
            Gl.glTexCoord2f(1, 0); Gl.glVertex2f(width, height);
            Gl.glTexCoord2f(0, 0); Gl.glVertex2f(0, height);
            Gl.glEnd();
            Gl.glDisable(Gl.GL_TEXTURE_2D);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);

            Gl.glBindTexture(Gl.GL_TEXTURE_2D, buffer);
            Gl.glCopyTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA8, 0, OpenGL.Height - height, width, height, 0);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);
        }

        /// <summary>
        /// Copy-only variant: takes whatever already sits in the top-left width by height area,
        /// such as a blur pass's output, without drawing colourBuffer first.
        /// </summary>
        public static void UpdateDownsampledFBO(int buffer, int width, int height) {
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, buffer);
            Gl.glCopyTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA8, 0, OpenGL.Height - height, width, height, 0);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);
        }

        public static void StopFBO() {
            // Pairs with StartFBO: returns drawing to the window, saves the FBO's depth into
            // depthBuffer, and restores the draw buffer and viewport.
            if (Cricket.Main.GameObject.OptionsManager.Instance.OpenGL2 == false)
                return;

            Gl.glBindFramebufferEXT(Gl.GL_DRAW_FRAMEBUFFER_EXT, 0);
            // Binding to GL_FRAMEBUFFER_EXT also sets the read target, so the copy below reads
            // depth from the FBO's renderbuffer rather than from the window.
            Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, OpenGL.surfaceFbo[0]);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, OpenGL.depthBuffer[0]);
            // Copies the full FBO_WIDTH by FBO_HEIGHT depth image into the depth texture, where
            // shaders can later sample it.
            Gl.glCopyTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_DEPTH_COMPONENT, 0, 0, OpenGL.FBO_WIDTH, OpenGL.FBO_HEIGHT, 0);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);
            // Unbinding the combined target leaves both reads and draws on the window again.
            Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, 0);

            Gl.glDrawBuffers(1, new int[] { Gl.GL_BACK_LEFT });
            // Uses the window size stored by Start, which undoes the FBO-sized viewport set in
            // StartFBO.
            Gl.glViewport(0, 0, OpenGL.Width, OpenGL.Height);
        }

        /// <summary>
        /// Multiplies on the GL modelview stack instead of in C#: it loads b, right-multiplies by
        /// a, and reads back the product b times a in column-major order. It needs a current
        /// context and leaves the matrix mode on modelview, while the push and pop keep the
        /// caller's modelview matrix.
        /// </summary>
        public static double[] MultMatrix(double[] a, double[] b)
        {
            double[] m = new double[16];
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glPushMatrix();
            Gl.glLoadMatrixd(b);
            Gl.glMultMatrixd(a);
            Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, m);
            Gl.glPopMatrix();
            return m;
        }

        /// <summary>
        /// Float twin of the double version; CalculateModelViewProjection passes modelview as a and
        /// projection as b.
        /// </summary>
        public static float[] MultMatrix(float[] a, float[] b)
        {
            float[] m = new float[16];
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glPushMatrix();
            Gl.glLoadMatrixf(b);
            Gl.glMultMatrixf(a);
            Gl.glGetFloatv(Gl.GL_MODELVIEW_MATRIX, m);
            Gl.glPopMatrix();
            return m;
        }

        public static float GetCell(double[] m, int row, int col)
        {
            // Maps a row and column into a flat index: row 1, column 1 gives 4 + 1 - 5 = 0, and
            // row 2, column 3 gives 8 + 3 - 5 = 6. Each row reads four consecutive entries, and
            // the double is narrowed to float.
            return (float)m[(row * 4) + col - 5];
        }

        /// <summary>
        /// Filled by ExtractPoints and overwritten on every call, including each IsBoxInFrustum
        /// call.
        /// </summary>
        public static Cricket.Utility.Maths.Vector3D[] points = new Cricket.Utility.Maths.Vector3D[8];

        // for detailed frustum culling
        public static void ExtractPoints(Cricket.Utility.Maths.Vector3D[] b)
        {
            // b[0] is one corner and b[1] the opposite one, and size is their difference. Corners
            // 0 to 3 go round the face at b[0].Z and 4 to 7 repeat them shifted by size.Z; b[0] =
            // (0,0,0) and b[1] = (2,3,4) make points[6] = (2,3,4).
            Cricket.Utility.Maths.Vector3D size = b[1].Sub(b[0]);

            points[0] = b[0];
            points[1] = b[0].Add(new Cricket.Utility.Maths.Vector3D(size.X, 0, 0));
            points[2] = b[0].Add(new Cricket.Utility.Maths.Vector3D(size.X, size.Y, 0));
            points[3] = b[0].Add(new Cricket.Utility.Maths.Vector3D(0, size.Y, 0));
            points[4] = b[0].Add(new Cricket.Utility.Maths.Vector3D(0, 0, size.Z));
            points[5] = b[0].Add(new Cricket.Utility.Maths.Vector3D(size.X, 0, size.Z));
            points[6] = b[0].Add(new Cricket.Utility.Maths.Vector3D(size.X, size.Y, size.Z));
            points[7] = b[0].Add(new Cricket.Utility.Maths.Vector3D(0, size.Y, size.Z));
        }

        // a sphere
        public static bool IsSphereInFrustum(Cricket.Utility.Maths.Vector3D p, float radius)
        {
            // Needs SetFrustum to have filled plane first. The sphere is rejected only when its
            // centre lies more than radius behind some plane: with radius 1, a distance of -0.5
            // keeps it and -2 drops it. A sphere near a frustum corner can pass all six planes
            // while lying outside, so the test errs toward drawing.
            int i = 0;
            for (i = 0; i < 6; i++) {
                float distance = Cricket.Utility.Maths.Vector3D.Dot(plane[i], p) + plane[i].W;
                if (distance < -radius) {
                    return false;
                }
            }

            return true;
        }

        // a box
        static Cricket.Utility.Maths.Vector3D test = new Cricket.Utility.Maths.Vector3D();
        /// <summary>
        /// b[0] is taken as the minimum corner and b[1] as the maximum; the static vector test is
        /// reused by every call. Calling ExtractPoints first refreshes points as a side effect.
        /// </summary>
        public static bool IsBoxInFrustum(Cricket.Utility.Maths.Vector3D[] b)
        {
            ExtractPoints(b);

            int i = 0;
            for (i = 0; i < 6; i++) {
                // For each plane this picks the corner furthest along the plane's normal, using
                // the minimum coordinate where the normal component is negative and the maximum
                // otherwise.
                if (plane[i].X < 0) {
                    test.X = b[0].X;
                } else {
                    test.X = b[1].X;
                }
                if (plane[i].Y < 0) {
                    test.Y = b[0].Y;
                } else {
                    test.Y = b[1].Y;
                }
                if (plane[i].Z < 0) {
                    test.Z = b[0].Z;
                } else {
                    test.Z = b[1].Z;
                }

                // If even that corner is on or behind the plane, the whole box is outside. Normal
                // (1,0,0) with W -5 and a box spanning x 0 to 4 tests x 4, giving 4 - 5 = -1, so
                // the box is rejected.
                if (Cricket.Utility.Maths.Vector3D.Dot(plane[i], test) + plane[i].W <= 0) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Scratch copy of modelviewprojection as doubles, shared by every SetFrustum call.
        /// </summary>
        static double[] m = new double[16];
        public static void SetFrustum(double[] m1, double[] p)
        {
            int i;
            // Builds the planes from the current modelviewprojection, so
            // CalculateModelViewProjection must run first. In column-major order m[3], m[7], m[11]
            // and m[15] form the fourth row, and each plane is that row plus or minus one of the
            // first three rows.
            for (i = 0; i < 16; i++)
                m[i] = modelviewprojection[i];

            // Left is the fourth row plus the x row, bounding clip x at or above -w; right uses
            // the fourth row minus the x row for x at or below w. Normalizing makes the distances
            // in the culling tests comparable with a radius.
            plane[LEFT] = new Cricket.Utility.Maths.Vector3D(m[3] + m[0], m[7] + m[4], m[11] + m[8], m[15] + m[12]);
            plane[LEFT] = plane[LEFT].Normalize();

            plane[RIGHT] = new Cricket.Utility.Maths.Vector3D(m[3] - m[0], m[7] - m[4], m[11] - m[8], m[15] - m[12]);
            plane[RIGHT] = plane[RIGHT].Normalize();

            // Bottom and top pair the fourth row with the y row in the same way.
            plane[BOTTOM] = new Cricket.Utility.Maths.Vector3D(m[3] + m[1], m[7] + m[5], m[11] + m[9], m[15] + m[13]);
            plane[BOTTOM] = plane[BOTTOM].Normalize();

            plane[TOP] = new Cricket.Utility.Maths.Vector3D(m[3] - m[1], m[7] - m[5], m[11] - m[9], m[15] - m[13]);
            plane[TOP] = plane[TOP].Normalize();

            // Near and far pair the fourth row with the z row.
            plane[NEARP] = new Cricket.Utility.Maths.Vector3D(m[3] + m[2], m[7] + m[6], m[11] + m[10], m[15] + m[14]);
            plane[NEARP] = plane[NEARP].Normalize();

            plane[FARP] = new Cricket.Utility.Maths.Vector3D(m[3] - m[2], m[7] - m[6], m[11] - m[10], m[15] - m[14]);
            plane[FARP] = plane[FARP].Normalize();
        }

        // Pushes a matrix that flattens geometry onto the ground plane
        private static float [] shadow = new float[16];
        public static void StartShadows(Cricket.Utility.Maths.Vector3D light, Cricket.Utility.Maths.Vector3D ground)
        {
            float dot = ground.X * light.X + ground.Y * light.Y + ground.Z * light.Z + ground.W * light.W;
            // Column-major layout: indices 0, 4, 8 and 12 form row 0, so row i, column j is dot on
            // the diagonal minus light component i times ground component j.
            shadow[0]  = dot - light.X * ground.X;
            shadow[4]  = 0.0f - light.X * ground.Y;
            shadow[8]  = 0.0f - light.X * ground.Z;
            shadow[12] = 0.0f - light.X * ground.W;

            shadow[1]  = 0.0f - light.Y * ground.X;
            shadow[5]  = dot - light.Y * ground.Y;
            shadow[9]  = 0.0f - light.Y * ground.Z;
            shadow[13] = 0.0f - light.Y * ground.W;

            shadow[2]  = 0.0f - light.Z * ground.X;
            shadow[6]  = 0.0f - light.Z * ground.Y;
            shadow[10] = dot  - light.Z * ground.Z;
            shadow[14] = 0.0f - light.Z * ground.W;

            shadow[3]  = 0.0f - light.W * ground.X;
            shadow[7]  = 0.0f - light.W * ground.Y;
            shadow[11] = 0.0f - light.W * ground.Z;
            shadow[15] = dot  - light.W * ground.W;

            // Multiplies onto whichever matrix mode is current and needs StopShadows to pop it.
            // The static shadow array is refilled on every call.
            Gl.glPushMatrix();
            Gl.glMultMatrixf(shadow);
        }
        public static void StopShadows()
        {
            // Pops whatever is on top of the current stack, which is StartShadows' push only when
            // the two are paired.
            Gl.glPopMatrix();
        }

        #region Properties
        /// <summary>
        /// Gets the window width
        /// </summary>
        public static int Width
        {
            // Set only by Start; before Start runs every one of these getters reads its default, 0
            // or false.
            get { return width; }
        }
        /// <summary>
        /// Gets the window height
        /// </summary>
        public static int Height
        {
            get { return height; }
        }
        /// <summary>
        /// Gets the BitsPerPixel value of the screen
        /// </summary>
        public static int Bpp
        {
            get { return bpp; }
        }
        /// <summary>
        /// Determines whether VSync is on
        /// </summary>
        public static bool VSync
        {
            get { return vsync; }
        }
        /// <summary>
        /// Determines whether the program is fullscreen
        /// or windowed
        /// </summary>
        public static bool Fullscreen
        {
            get { return fullscreen; }
        }
        /// <summary>
        /// The OpenGL surface (SDL_Surface)
        /// </summary>
        public static IntPtr Surface
        {
            // IntPtr.Zero until Start runs; afterwards it holds whatever SDL_SetVideoMode
            // returned.
            get { return surfacePtr; }
        }
        #endregion

        // Start OpenGL
        public static bool Start(int w, int h, int b, bool v, bool f)
        {
            // The mode is stored first, because Width, Height, Init2D, Init3D and the FBO copies
            // all read these fields later.
            width = w;
            height = h;
            bpp = b;
            vsync = v;
            fullscreen = f;

            // SDL GL attributes must be set before SDL_SetVideoMode creates the context for them
            // to shape it.
            Sdl.SDL_Init(Sdl.SDL_INIT_EVERYTHING);
            Sdl.SDL_GL_SetAttribute(Sdl.SDL_GL_ALPHA_SIZE, 8);

            // Apparently Windows XP (possibly Windows ALL) needs this to not crash
            Sdl.SDL_GL_SetAttribute(Sdl.SDL_GL_RED_SIZE, 8);
            Sdl.SDL_GL_SetAttribute(Sdl.SDL_GL_GREEN_SIZE, 8);
            Sdl.SDL_GL_SetAttribute(Sdl.SDL_GL_BLUE_SIZE, 8);
            // 24-bit depth plus 8-bit stencil matches the packed depth-stencil format CreateFBO
            // uses for its renderbuffer.
            Sdl.SDL_GL_SetAttribute(Sdl.SDL_GL_DEPTH_SIZE, 24);
            Sdl.SDL_GL_SetAttribute(Sdl.SDL_GL_BUFFER_SIZE, 32);
            Sdl.SDL_GL_SetAttribute(Sdl.SDL_GL_DOUBLEBUFFER, 1);

            Sdl.SDL_GL_SetAttribute(Sdl.SDL_GL_STENCIL_SIZE, 8);

            // SDL_OPENGL makes SDL_SetVideoMode create a GL context, and SDL_ANYFORMAT lets SDL
            // accept a depth other than the requested bpp.
            int flags = Sdl.SDL_HWSURFACE | Sdl.SDL_OPENGL | Sdl.SDL_ANYFORMAT | Sdl.SDL_DOUBLEBUF;
            if (fullscreen) flags |= Sdl.SDL_FULLSCREEN;  // Fullscreen flag (non-windowed play)

            surfacePtr = Sdl.SDL_SetVideoMode(width, height, bpp, flags);
            Sdl.SDL_GL_SetAttribute(Sdl.SDL_GL_STENCIL_SIZE, 8);

            // These GL state calls act on the context just created, so they come after
            // SDL_SetVideoMode.
            Gl.glShadeModel(Gl.GL_SMOOTH);
            Gl.glHint(Gl.GL_PERSPECTIVE_CORRECTION_HINT, Gl.GL_NICEST);
            Gl.glEnable(Gl.GL_DEPTH_TEST);          // Enable depth testing
            Gl.glClearColor(0.0f, 0.0f, 0.0f, 1.0f);
            // Meshes must be wound clockwise as seen by the viewer to count as front faces, which
            // matters wherever face culling is enabled.
            Gl.glFrontFace(Gl.GL_CW);               // Clockwise winding for front faces
            Gl.glClearStencil(0);
            // Loads extension entry points such as the framebuffer calls used by the FBO methods;
            // this needs the context created above.
            GlExtensionLoader.LoadAllExtensions();

            Resources.Logs.LogManager.Instance.AddMessage(Resources.Logs.LogManager.LOG_MESSAGE, "Successfully set video mode!");
            int r = -1;
            Sdl.SDL_GL_GetAttribute(Sdl.SDL_GL_STENCIL_SIZE, out r);
            // Every path through Start returns true.
            return true;
        }

        public static void Stop()
        {
            // Shuts down only the video subsystem, while SDL_Init above started all subsystems.
            Sdl.SDL_QuitSubSystem(Sdl.SDL_INIT_VIDEO);
        }

        /// <summary>
        /// Updates the window
        /// </summary>
        public static void Update()
        {
            // Presents the frame first, then counts it, so FPS measures presented frames.
            Sdl.SDL_GL_SwapBuffers();

            // Frames presented over the last full second; until one second has been measured
            // FPS keeps the nominal 60 that the 16 ms frame sleeps aim at.
            int now = Sdl.SDL_GetTicks();
            // A start value of 0 means nothing has been measured yet, so the first Update begins
            // the window at the current tick.
            if (fpsStart == 0)
                fpsStart = now;
            fpsFrames++;
            if (now - fpsStart >= 1000)
            {
                // With 59 frames over 1004 ms this gives 59 x 1000 / 1004, about 58.8.
                fps = fpsFrames * 1000f / (now - fpsStart);
                fpsFrames = 0;
                fpsStart = now;
            }
        }

        private static float fps = 60f;
        private static int fpsFrames = 0;
        private static int fpsStart = 0;

        /// <summary>
        /// Frames per second presented through Update.
        /// </summary>
        public static float FPS
        {
            get { return fps; }
        }

        #region 2D

        /// <summary>
        /// Initialises the 2D Projection
        /// This needs to be run before you can draw anything in 2D
        /// </summary>
        public static void Init2D()
        {
            // Pushes both the projection and modelview matrices so Stop2D can restore the caller's
            // setup; each Init2D needs exactly one matching Stop2D.
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glPushMatrix();
            Gl.glLoadIdentity();
            // Top 0 and bottom height put y 0 at the top of the window with y growing downward,
            // which all the 2D helpers and the flipped texture coordinates in the FBO methods rely
            // on. The -1000 to 1000 depth range keeps small z values, such as DrawBoxBlend's 0.1,
            // inside the view volume.
            Gl.glOrtho(0, width, height, 0, -1000, 1000);	    // Updated, IMPORTENT DONT TOUCH!!! is upside down
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glPushMatrix();
            Gl.glLoadIdentity();

            // Turning off the depth test makes 2D drawing appear in call order; the depth function
            // set just before still applies whenever depth testing is turned back on.
            Gl.glDepthFunc(Gl.GL_LESS);
            Gl.glDisable(Gl.GL_DEPTH_TEST);
        }

        /// <summary>
        /// Stops the Projection for 2D
        /// </summary>
        public static void Stop2D()
        {
            // Pops modelview, then projection, the reverse of Init2D, and ends in modelview mode.
            // Depth testing that Init2D turned off stays off.
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glPopMatrix();
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glPopMatrix();
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
        }

        #endregion

        #region 3D

        /// <summary>
        /// Holds the projection built by the first Init3D call; null until then.
        /// </summary>
        private static float[] PERSPECTIVE = null;
        /// <summary>
        /// Initialises the 3D Projection
        /// This needs to be run before you can draw anything in 3D
        /// </summary>
        public static void Init3D(float fov, float nearZ, float farZ)
        {
            // Only the first call uses fov, nearZ, farZ and the aspect ratio; later calls reload
            // the cached matrix, so changing them or the window size afterwards has no effect. A
            // 1024 by 768 window gives an aspect of about 1.333.
            float aspectratio = (float)width / (float)height;			// Calculate The Aspect Ratio Of The Window
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            // Pushed so Stop3D can restore the caller's projection; modelview is pushed too and
            // reset to identity.
            Gl.glPushMatrix();
            if (PERSPECTIVE == null) {
                Gl.glLoadIdentity();
                Glu.gluPerspective(fov, aspectratio, nearZ, farZ);
                PERSPECTIVE = new float[16];
                Gl.glGetFloatv(Gl.GL_PROJECTION_MATRIX, PERSPECTIVE);
            } else {
                Gl.glLoadMatrixf(PERSPECTIVE);
            }
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glPushMatrix();
            Gl.glLoadIdentity();
        }
        /// <summary>
        /// Stops the projection for the 3D
        /// </summary>
        public static void Stop3D()
        {
            // Same unwinding as Stop2D, for the two matrices Init3D pushed.
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glPopMatrix();
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glPopMatrix();
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
        }
        #endregion

        /// <summary>
        /// Clears the color and depth buffers
        /// </summary>
        public static void Clear()
        {
            // Clears whichever framebuffer is bound for drawing, so between StartFBO and StopFBO
            // it clears the off-screen texture rather than the window.
            Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);	// Clear Color And Depth Buffer
        }

        // the plane is a vector that is Equal to Dot(Normal, a point on the plane)
        /// <summary>
        /// Starts projected shadows 
        /// Should be ran before rendering models/vertex
        /// that cast shadows
        /// </summary>
        /// <param name="l">Light</param>
        /// <param name="e">Polygon Point</param>
        /// <param name="n">Plane Normal</param>
        public static void BeginProjectedShadows(Light l, Cricket.Utility.Maths.Vector3D e, Cricket.Utility.Maths.Vector3D n)
        {
            // With c = e·n the plane is n·p = c, dot = n·L and d = c - dot. For a vertex v the
            // matrix gives w' = n·v - dot and x' = Lx(n·v) + d·vx - Lx·c, so after the divide by
            // w' each vertex lands where the ray from L through v meets the plane.
            float dot = Cricket.Utility.Maths.Vector3D.Dot(n, l.Position);
            float d = Cricket.Utility.Maths.Vector3D.Dot(e, n) - dot;
            // A fresh array is built on each call, unlike StartShadows, which refills a shared
            // static one.
            float[] shadow = new float[16];

            shadow[0] = l.Position.X * n.X + d;
            shadow[4] = n.Y * l.Position.X;
            shadow[8] = n.Z * l.Position.X;
            shadow[12] = -l.Position.X * d - l.Position.X * dot;

            shadow[1] = n.X * l.Position.Y;
            shadow[5] = l.Position.Y * n.Y + d;
            shadow[9] = n.Z * l.Position.Y;
            shadow[13] = -l.Position.Y * d - l.Position.Y * dot;

            shadow[2] = n.X * l.Position.Z;
            shadow[6] = n.Y * l.Position.Z;
            shadow[10] = l.Position.Z * n.Z + d;
            shadow[14] = -l.Position.Z * d - l.Position.Z * dot;

            shadow[3] = n.X;
            shadow[7] = n.Y;
            shadow[11] = n.Z;
            shadow[15] = -dot;

            // Multiplies onto the current matrix after a push; EndProjectedShadows must pop it.
            Gl.glPushMatrix();
            Gl.glMultMatrixf(shadow);
        }

        /// <summary>
        /// Stops projected shadows
        /// </summary>
        public static void EndProjectedShadows()
        {
            // Pops the top of the current stack, which undoes BeginProjectedShadows only when the
            // two are paired.
            Gl.glPopMatrix();
        }

        #region Primitives (glBegin()/glEnd())

        // 2D primitives
        // -------------

        /// <summary>
        /// Draws a line in 2D space
        /// </summary>
        /// <param name="x1">Point 1 X Position</param>
        /// <param name="y1">Point 1 Y Position</param>
        /// <param name="x2">Point 2 X Position</param>
        /// <param name="y2">Point 2 Y Position</param>
        /// <param name="c">Colour</param>
        public static void DrawLine(int x1, int y1, int x2, int y2, Colour c)
        {
            // Blending turns on only when Alpha is below 1 and is turned off again afterwards, so
            // a caller that enabled blending itself finds it disabled after a translucent line.
            if (c.Alpha < 1.0f) {
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            }
            Gl.glColor4f(c.Red, c.Green, c.Blue, c.Alpha);
            Gl.glBegin(Gl.GL_LINES);                 // Draw the line
            Gl.glVertex2i(x1, y1);
            Gl.glVertex2i(x2, y2);
            Gl.glEnd();
            if (c.Alpha < 1.0f) {
                Gl.glDisable(Gl.GL_BLEND);
            }
        }

        /// <summary>
        /// Draws a line in 3D space
        /// </summary>
        /// <param name="x1">Point 1 X Position</param>
        /// <param name="y1">Point 1 Y Position</param>
        /// <param name="z1">Point 1 Z Position</param>
        /// <param name="x2">Point 2 X Position</param>
        /// <param name="y2">Point 2 Y Position</param>
        /// <param name="z2">Point 2 Z Position</param>
        /// <param name="c">Colour</param>
        public static void DrawLine3D(float x1, float y1, float z1, float x2, float y2, float z2, Colour c)
        {
            // Same as DrawLine but with world-space points, for use between Init3D and Stop3D.
            // Unlike most helpers here, it leaves the colour set to c instead of resetting it to
            // white.
            if (c.Alpha < 1.0f) {
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            }
            Gl.glColor4f(c.Red, c.Green, c.Blue, c.Alpha);
            Gl.glBegin(Gl.GL_LINES);                 // Draw the line
            Gl.glVertex3f(x1, y1, z1);
            Gl.glVertex3f(x2, y2, z2);
            Gl.glEnd();
            if (c.Alpha < 1.0f) {
                Gl.glDisable(Gl.GL_BLEND);
            }
        }

        /// <summary>
        /// Draws a circle (NOT A FILLED CIRCLE)
        /// </summary>
        /// <param name="x1">Centre Point X</param>
        /// <param name="y1">Centre Point Y</param>
        /// <param name="r">Radius</param>
        /// <param name="c1">Colour</param>
        /// <param name="detail">How many points to draw with. (anticlockwise)</param>
        public static void DrawCircle(int x1, int y1, int r, Colour c1, int detail = 32)
        {
            float radian = 0.0f;
            // Uses detail segments of 2π/detail each; 32 gives about 0.196 rad. Each GL_LINES pair
            // joins the previous angle to the current one, starting from -increase to 0, so the
            // last segment ends where the first began and the outline closes.
            float increase = (float)(Math.PI * 2 / detail);

            // Any non-zero Alpha turns blending on, the opposite test from DrawLine; an Alpha of 0
            // draws opaque with blending off.
            if (c1.Alpha != 0) {
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            }
            Gl.glColor4f(c1.Red, c1.Green, c1.Blue, c1.Alpha);
            Gl.glBegin(Gl.GL_LINES);                 // Draw the circle
            for (int i = 0; i < detail; i++) {
                // Each coordinate is truncated toward zero by the int cast, so vertices snap to
                // whole units.
                Gl.glVertex2i(x1 + (int)(Math.Cos(radian - increase) * r), y1 + (int)(Math.Sin(radian - increase) * r));
                Gl.glVertex2i(x1 + (int)(Math.Cos(radian) * r), y1 + (int)(Math.Sin(radian) * r));
                radian += increase;
            }
            Gl.glEnd();
            if (c1.Alpha != 0) {
                Gl.glDisable(Gl.GL_BLEND);
            }
            // The colour is reset to white so later textured drawing is not tinted.
            Gl.glColor3f(1, 1, 1);
        }

        /// <summary>
        /// Draws a filled slice (NOT filled circle or arc)
        /// </summary>
        /// <param name="x1">Point X</param>
        /// <param name="y1">Point Y</param>
        /// <param name="r">Radius</param>
        /// <param name="a1">Start angle (0 to 2 * PI)</param>
        /// <param name="a2">End angle (0 to 2 * PI)</param>
        /// <param name="c1">Colour</param>
        /// <param name="detail">Anticlockwise</param>
        public static void DrawSlice(int x1, int y1, int r, float a1, float a2, Colour c1, int detail)
        {
            float radian = a1;
            // Sweeps from a1 to a2 in detail steps of (a2 - a1)/detail, emitting one triangle per
            // step from the centre: a1 0, a2 π/2 and detail 4 give four 22.5° wedges. An a2 below
            // a1 sweeps the other way.
            float increase = (a2 - a1) / detail;

            if (c1.Alpha != 0) {
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            }
            Gl.glColor4f(c1.Red, c1.Green, c1.Blue, c1.Alpha);
            Gl.glBegin(Gl.GL_TRIANGLES);
            for (int i = 0; i < detail; i++) {
                Gl.glVertex2i(x1 + (int)(Math.Cos(radian + increase) * r), y1 + (int)(Math.Sin(radian + increase) * r));
                Gl.glVertex2i(x1 + (int)(Math.Cos(radian) * r), y1 + (int)(Math.Sin(radian) * r));
                Gl.glVertex2i(x1, y1);
                radian += increase;
            }
            Gl.glEnd();
            if (c1.Alpha != 0) {
                Gl.glDisable(Gl.GL_BLEND);
            }
            Gl.glColor3f(1, 1, 1);
        }

        /// <summary>
        /// Draws a non-filled ellipse
        /// </summary>
        /// <param name="x1">Point X</param>
        /// <param name="y1">Point Y</param>
        /// <param name="w">Width</param>
        /// <param name="h">Height</param>
        /// <param name="c1">Colour</param>
        /// <param name="detail">Anticlockwise</param>
        public static void DrawEllipse(int x1, int y1, int w, int h, Colour c1, int detail)
        {
            float radian = 0.0f;
            // Same line loop as DrawCircle, but w scales the cosine and h the sine, so w 40 with h
            // 20 gives an ellipse twice as wide as tall.
            float increase = (float)(Math.PI * 2 / detail);

            if (c1.Alpha != 0) {
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            }
            Gl.glColor4f(c1.Red, c1.Green, c1.Blue, c1.Alpha);
            Gl.glBegin(Gl.GL_LINES);                 // Draw the ellipse
            for (int i = 0; i < detail; i++) {
                Gl.glVertex2i(x1 + (int)(Math.Cos(radian - increase) * w), y1 + (int)(Math.Sin(radian - increase) * h));
                Gl.glVertex2i(x1 + (int)(Math.Cos(radian) * w), y1 + (int)(Math.Sin(radian) * h));
                radian += increase;
            }
            Gl.glEnd();
            if (c1.Alpha != 0) {
                Gl.glDisable(Gl.GL_BLEND);
            }
            Gl.glColor3f(1, 1, 1);
        }

        /// <summary>
        /// Draws a filled circle using four (possibly different)
        /// colours
        /// </summary>
        /// <param name="x1">Centre Point X</param>
        /// <param name="y1">Centre Point Y</param>
        /// <param name="r">Radius</param>
        /// <param name="c1">Colour 1</param>
        /// <param name="c2">Colour 2</param>
        /// <param name="c3">Colour 3</param>
        /// <param name="c4">Colour 4</param>
        /// <param name="detail">Anticlockwise</param>
        public static void DrawFilledCircle(int x1, int y1, int r, Colour c1, Colour c2, Colour c3, Colour c4, int detail)
        {
            float radian = 0.0f;
            // Splits the ring into four quarters of detail/4 vertices and fades c1 to c2, c2 to
            // c3, c3 to c4 and c4 back to c1 across them. With detail 32 each quarter holds 8
            // vertices, and vertex 12 gets j = (12 - 8)/8 = 0.5, halfway between c2 and c3.
            float increase = (float)(Math.PI * 2 / detail);

            if (c1.Alpha != 0) {
                Gl.glEnable(Gl.GL_BLEND);
                // The source is weighted by 1 - alpha and the background by alpha, so Alpha works
                // as transparency here: 0 is opaque, which is why blending is skipped when
                // c1.Alpha is 0, and 0.25 keeps a quarter of the background.
                Gl.glBlendFunc(Gl.GL_ONE_MINUS_SRC_ALPHA, Gl.GL_SRC_ALPHA);
            }

            Gl.glBegin(Gl.GL_POLYGON);                 // Draw the circle
            for (int i = 0; i < detail; i++) {
                
                if (i < detail / 4) {
                    float j = (float)i / (float)(detail / 4);
                    Gl.glColor4f(c1.Red * (1-j) + c2.Red * j, c1.Green * (1-j) + c2.Green * j, c1.Blue * (1-j) + c2.Blue * j, c1.Alpha * (1-j) + c2.Alpha * j);
                } else if (i < (detail / 4) * 2) {
                    float j = (float)(i - (detail / 4)) / (float)(detail / 4);
                    Gl.glColor4f(c2.Red * (1-j) + c3.Red * j, c2.Green * (1-j) + c3.Green * j, c2.Blue * (1-j) + c3.Blue * j, c2.Alpha * (1-j) + c3.Alpha * j);
                } else if (i < (detail / 4) * 3) {
                    float j = (float)(i - detail * 2 / 4) / (float)(detail / 4);
                    Gl.glColor4f(c3.Red * (1-j) + c4.Red * j, c3.Green * (1-j) + c4.Green * j, c3.Blue * (1-j) + c4.Blue * j, c3.Alpha * (1-j) + c4.Alpha * j);
                } else if (i < (detail)) {
                    float j = (float)(i - detail * 3 / 4) / (float)(detail / 4);
                    Gl.glColor4f(c4.Red * (1-j) + c1.Red * j, c4.Green * (1-j) + c1.Green * j, c4.Blue * (1-j) + c1.Blue * j, c4.Alpha * (1-j) + c1.Alpha * j);
                }

                Gl.glVertex2i(x1 + (int)(Math.Cos(radian) * r), y1 + (int)(Math.Sin(radian) * r));
                radian += increase;
            }
            // Repeats the angle-0 vertex to close the outline; it takes the colour last set inside
            // the loop.
            Gl.glVertex2i(x1 + (int)(Math.Cos(0) * r), y1 + (int)(Math.Sin(0) * r));
            Gl.glEnd();
            if (c1.Alpha != 0) {
                Gl.glDisable(Gl.GL_BLEND);
            }
            Gl.glColor3f(1, 1, 1);
        }

        /// <summary>
        /// Draws a filled circle using four (possibly different)
        /// colours
        /// </summary>
        /// <param name="x1">Centre Point X</param>
        /// <param name="y1">Centre Point Y</param>
        /// <param name="rw">Width Radius</param>
        /// <param name="rh">Height Radius</param>
        /// <param name="c1">Colour 1</param>
        /// <param name="c2">Colour 2</param>
        /// <param name="c3">Colour 3</param>
        /// <param name="c4">Colour 4</param>
        /// <param name="detail">Anticlockwise</param>
        public static void DrawFilledCircle(int x1, int y1, int rw, int rh, Colour c1, Colour c2, Colour c3, Colour c4, int detail)
        {
            float radian = 0.0f;
            // Elliptical version of the four-colour fill, with rw scaling x and rh scaling y. Here
            // blending is enabled whatever the alphas are, with the same transparency-style
            // factors, and no closing vertex is added.
            float increase = (float)(Math.PI * 2 / detail);

            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_ONE_MINUS_SRC_ALPHA, Gl.GL_SRC_ALPHA);

            Gl.glBegin(Gl.GL_POLYGON);                 // Draw the circle
            for (int i = 0; i < detail; i++) {

                if (i < detail / 4) {
                    float j = (float)i / (float)(detail / 4);
                    Gl.glColor4f(c1.Red * (1 - j) + c2.Red * j, c1.Green * (1 - j) + c2.Green * j, c1.Blue * (1 - j) + c2.Blue * j, c1.Alpha * (1 - j) + c2.Alpha * j);
                } else if (i < (detail / 4) * 2) {
                    float j = (float)(i - (detail / 4)) / (float)(detail / 4);
                    Gl.glColor4f(c2.Red * (1 - j) + c3.Red * j, c2.Green * (1 - j) + c3.Green * j, c2.Blue * (1 - j) + c3.Blue * j, c2.Alpha * (1 - j) + c3.Alpha * j);
                } else if (i < (detail / 4) * 3) {
                    float j = (float)(i - detail * 2 / 4) / (float)(detail / 4);
                    Gl.glColor4f(c3.Red * (1 - j) + c4.Red * j, c3.Green * (1 - j) + c4.Green * j, c3.Blue * (1 - j) + c4.Blue * j, c3.Alpha * (1 - j) + c4.Alpha * j);
                } else if (i < (detail)) {
                    float j = (float)(i - detail * 3 / 4) / (float)(detail / 4);
                    Gl.glColor4f(c4.Red * (1 - j) + c1.Red * j, c4.Green * (1 - j) + c1.Green * j, c4.Blue * (1 - j) + c1.Blue * j, c4.Alpha * (1 - j) + c1.Alpha * j);
                }

                Gl.glVertex2i(x1 + (int)(Math.Cos(radian) * rw), y1 + (int)(Math.Sin(radian) * rh));
                radian += increase;
            }
            Gl.glEnd();
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor3f(1, 1, 1);
        }

        /// <summary>
        /// Draws a filled circle
        /// </summary>
        /// <param name="x1">Centre Point X</param>
        /// <param name="y1">Centre Point Y</param>
        /// <param name="r">Radius</param>
        /// <param name="c1">Colour</param>
        /// <param name="detail">Anticlockwise</param>
        public static void DrawFilledCircle(int x1, int y1, int r, Colour c1, int detail = 32)
        {
            float radian = 0.0f;
            // Blend factors ONE and SRC_ALPHA add the full colour to the background scaled by
            // Alpha, so an Alpha of 0 (blending off) is opaque and 0.5 adds the colour to half the
            // background.
            float increase = (float)(Math.PI * 2 / detail);

            if (c1.Alpha != 0) {
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_ONE, Gl.GL_SRC_ALPHA);
            }
            Gl.glColor4f(c1.Red, c1.Green, c1.Blue, c1.Alpha);
            Gl.glBegin(Gl.GL_POLYGON);             // Draw the circle
            for (int i = 0; i < detail; i++) {
                Gl.glVertex2i(x1 + (int)(Math.Cos(radian) * r), y1 + (int)(Math.Sin(radian) * r));
                radian += increase;
            }
            Gl.glVertex2i(x1 + (int)(Math.Cos(0) * r), y1 + (int)(Math.Sin(0) * r));
            Gl.glEnd();
            if (c1.Alpha != 0) {
                Gl.glDisable(Gl.GL_BLEND);
            }
            Gl.glColor3f(1, 1, 1);
        }

        /// <summary>
        /// Draw a filled circle with floating point radii
        /// </summary>
        public static void DrawFilledCircle(int x1, int y1, float r, Colour c1, int detail)
        {
            float radian = 0.0f;
            // Same fill as the integer-radius version, but the radius stays fractional and y keeps
            // its fraction when sent as a float vertex.
            float increase = (float)(Math.PI * 2 / detail);

            if (c1.Alpha != 0) {
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_ONE, Gl.GL_SRC_ALPHA);
            }
            Gl.glColor4f(c1.Red, c1.Green, c1.Blue, c1.Alpha);
            Gl.glBegin(Gl.GL_POLYGON);             // Draw the circle
            for (int i = 0; i < detail; i++) {
                Gl.glVertex2f(x1 + (int)(Math.Cos(radian) * r), y1 + (float)(Math.Sin(radian) * r));
                radian += increase;
            }
            Gl.glVertex2f(x1 + (int)(Math.Cos(0) * r), y1 + (float)(Math.Sin(0) * r));
            Gl.glEnd();
            if (c1.Alpha != 0) {
                Gl.glDisable(Gl.GL_BLEND);
            }
            Gl.glColor3f(1, 1, 1);
        }

        /// <summary>
        /// Draws an elliptic filled circle
        /// </summary>
        /// <param name="x1">Centre Point X</param>
        /// <param name="y1">Centre Point Y</param>
        /// <param name="rw">Width Radius</param>
        /// <param name="rh">Height Radius</param>
        /// <param name="c1">Colour 1</param>
        /// <param name="detail">Anticlockwise</param>
        public static void DrawFilledCircle(int x1, int y1, int rw, int rh, Colour c1, int detail)
        {
            float radian = 0.0f;
            // Single-colour elliptical fill that uses the transparency-style factors of the
            // four-colour versions, so Alpha 0 is opaque and higher values show more background.
            float increase = (float)(Math.PI * 2 / detail);

            if (c1.Alpha != 0) {
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_ONE_MINUS_SRC_ALPHA, Gl.GL_SRC_ALPHA);
            }
            Gl.glColor4f(c1.Red, c1.Green, c1.Blue, c1.Alpha);
            Gl.glBegin(Gl.GL_POLYGON);             // Draw the circle
            for (int i = 0; i < detail; i++) {
                Gl.glVertex2i(x1 + (int)(Math.Cos(radian) * rw), y1 + (int)(Math.Sin(radian) * rh));
                radian += increase;
            }
            Gl.glVertex2i(x1 + (int)(Math.Cos(0) * rw), y1 + (int)(Math.Sin(0) * rh));
            Gl.glEnd();
            if (c1.Alpha != 0) {
                Gl.glDisable(Gl.GL_BLEND);
            }
            Gl.glColor3f(1, 1, 1);
        }

        /// <summary>
        /// Draws a filled band (hoop)
        /// </summary>
        /// <param name="x1">Centre Point X</param>
        /// <param name="y1">Centre Point Y</param>
        /// <param name="r1">Small Radius</param>
        /// <param name="r2">Big Radius</param>
        /// <param name="c1">Colour 1</param>
        /// <param name="c2">Colour 2</param>
        /// <param name="detail">How many points. Anti-clockwise</param>
        public static void DrawFilledBand(int x1, int y1, int r1, int r2, Colour c1, Colour c2, int detail)
        {
            float radian = 0.0f;
            // Each step emits one quad with two inner vertices at r1 in c1 and two outer ones at
            // r2 in c2, so the colour fades across the band's width. An r1 of 0 gives a filled
            // disc with a radial gradient.
            float increase = (float)(Math.PI * 2 / detail);

            // Blending turns on if either colour has non-zero alpha, using the same additive-style
            // factors as the single-colour circle.
            if ((c1.Alpha != 0) || (c2.Alpha != 0)) {
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_ONE, Gl.GL_SRC_ALPHA);
            }

            Gl.glBegin(Gl.GL_QUADS);             // Draw the band
            for (int i = 0; i < detail; i++) {
                
                float r3 = radian + increase;
                
                Gl.glColor4f(c1.Red, c1.Green, c1.Blue, c1.Alpha);
                Gl.glVertex2i(x1 + (int)(Math.Cos(radian) * r1), y1 + (int)(Math.Sin(radian) * r1));

                Gl.glColor4f(c1.Red, c1.Green, c1.Blue, c1.Alpha);
                Gl.glVertex2i(x1 + (int)(Math.Cos(r3) * r1), y1 + (int)(Math.Sin(r3) * r1));
                Gl.glColor4f(c2.Red, c2.Green, c2.Blue, c2.Alpha);
                Gl.glVertex2i(x1 + (int)(Math.Cos(r3) * r2), y1 + (int)(Math.Sin(r3) * r2));
                
                Gl.glColor4f(c2.Red, c2.Green, c2.Blue, c2.Alpha);
                Gl.glVertex2i(x1 + (int)(Math.Cos(radian) * r2), y1 + (int)(Math.Sin(radian) * r2));
                radian += increase;
            }
            Gl.glEnd();

            if ((c1.Alpha != 0) || (c2.Alpha != 0)) {
                Gl.glDisable(Gl.GL_BLEND);
            }
            Gl.glColor3f(1, 1, 1);
        }

        /// <summary>
        /// Converts degree to radian
        /// </summary>
        /// <param name="deg"></param>
        /// <returns></returns>
        public static float DegToRad(float deg)
        {
            // Dividing by 360 gives turns and multiplying by 2π gives radians: 90 becomes 0.25 x
            // 2π, about 1.571.
            return deg / 360 * 2 * (float)Math.PI;
        }

        public static void DrawFilledArc(int x1, int y1, int r, float min, float max, float val, Colour c1, int detail)
        {
            // The fraction of the range times π is half the sweep. With min 0, max 100 and val 50
            // it is π/2, so drawing starts at 270° - 90° = 180° and, once doubled, spans π to 2π.
            // A val equal to max gives a full circle.
            float arcAngle = (val - min) / (max - min) * (float)Math.PI;
            float radian = DegToRad(270) - arcAngle;

            arcAngle *= 2;
            float increase = arcAngle / detail;

            if (c1.Alpha != 0) {
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_ONE, Gl.GL_SRC_ALPHA);
            }

            Gl.glColor4f(c1.Red, c1.Green, c1.Blue, c1.Alpha);
            Gl.glBegin(Gl.GL_POLYGON);             // Draw the arc
            // detail + 1 vertices include both ends of the sweep. No centre vertex is added, so
            // the filled region lies between the arc and its chord.
            for (int i = 0; i < detail + 1; i++) {
                // Sin(radian + π) equals -sin(radian), which mirrors y; with y growing downward,
                // the 270° midpoint lands at y1 + r, below the centre.
                Gl.glVertex2i(x1 + (int)(Math.Cos(radian) * r), y1 + (int)(Math.Sin(radian + Math.PI) * r));
                radian += increase;
            }
            Gl.glEnd();
            if (c1.Alpha != 0) {
                Gl.glDisable(Gl.GL_BLEND);
            }
            Gl.glColor3f(1, 1, 1);
        }

        /// <summary>
        /// Draws a filled arc
        /// </summary>
        public static void DrawFilledArc(int x1, int y1, int rw, int rh, float min, float max, Colour c1, int detail)
        {
            // Here min and max are angles in radians, swept in detail steps, and the centre vertex
            // added after the arc makes a pie slice. The mirrored sine means that on screen angles
            // increase anticlockwise from the right-hand side.
            float radian = min;
            float increase = (max - min) / detail;

            if (c1.Alpha != 0) {
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_ONE, Gl.GL_SRC_ALPHA);
            }

            Gl.glColor4f(c1.Red, c1.Green, c1.Blue, c1.Alpha);
            Gl.glBegin(Gl.GL_POLYGON);             // Draw the arc
            for (int i = 0; i < detail + 1; i++) {
                Gl.glVertex2i(x1 + (int)(Math.Cos(radian) * rw), y1 + (int)(Math.Sin(radian + Math.PI) * rh));
                radian += increase;
            }
            Gl.glVertex2i(x1, y1);
            Gl.glEnd();
            if (c1.Alpha != 0) {
                Gl.glDisable(Gl.GL_BLEND);
            }
            Gl.glColor3f(1, 1, 1);
        }

        /// <summary>
        /// Draws a button
        /// </summary>
        /// <param name="x1">Point X</param>
        /// <param name="y1">Point Y</param>
        /// <param name="x2">Point X 2</param>
        /// <param name="y2">Point Y 2</param>
        /// <param name="c">Colour</param>
        public static void DrawButton(int x1, int y1, int x2, int y2, Colour c)
        {
            // Only the corners and c.Alpha are passed on; the red, green and blue of c play no
            // part.
            Cricket.Main.GameStateMenu.DrawButtonA2(x1, y1, x2, y2, c.Alpha);
            Gl.glColor3f(1, 1, 1);
        }

        /// <summary>
        /// Draws a box with gradient colours for
        /// each corner
        /// </summary>
        /// <param name="x1">Point X</param>
        /// <param name="y1">Point Y</param>
        /// <param name="x2">Point X 2</param>
        /// <param name="y2">Point Y 2</param>
        /// <param name="c1">Colour 1 (Top Left)</param>
        /// <param name="c2">Colour 2 (Top Right)</param>
        /// <param name="c3">Colour 3 (Bottom Right)</param>
        /// <param name="c4">Colour 4 (Bottom Left)</param>
        public static void DrawBox(int x1, int y1, int x2, int y2, 
            Colour c1, Colour c2, Colour c3, Colour c4)
        {
            // Only c1's alpha decides blending, using standard alpha factors whenever it is not
            // exactly 1; the alphas of c2 to c4 take effect only in that case.
            if (c1.Alpha != 1.0f)
            {
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            }
            Gl.glBegin(Gl.GL_QUADS);                 // Draw the box
            Gl.glColor4f(c1.Red, c1.Green, c1.Blue, c1.Alpha);
            Gl.glVertex2i(x1, y1);
            Gl.glColor4f(c2.Red, c2.Green, c2.Blue, c2.Alpha);
            Gl.glVertex2i(x2, y1);
            Gl.glColor4f(c3.Red, c3.Green, c3.Blue, c3.Alpha);
            Gl.glVertex2i(x2, y2);
            Gl.glColor4f(c4.Red, c4.Green, c4.Blue, c4.Alpha);
            Gl.glVertex2i(x1, y2);
            Gl.glEnd();
            if (c1.Alpha != 1.0f)
            {
                Gl.glDisable(Gl.GL_BLEND);
            }
            Gl.glColor3f(1, 1, 1);
        }

        public static void DrawFrame(float x1, float y1, float x2, float y2, Colour c1)
        {
            // Alpha is ignored because only red, green and blue are set. Each corner is sent twice
            // for separate GL_LINES segments and pushed half a unit outward, so x1 10 and x2 20
            // put the vertical sides at 9.5 and 20.5.
            Gl.glColor3f(c1.Red, c1.Green, c1.Blue);
            Gl.glBegin(Gl.GL_LINES);                 // Draw the box
            Gl.glVertex2f(x1 - 0.5f, y1 - 0.5f);
            Gl.glVertex2f(x2 + 0.5f, y1 - 0.5f);
            Gl.glVertex2f(x2 + 0.5f, y1 - 0.5f);
            Gl.glVertex2f(x2 + 0.5f, y2 + 0.5f);
            Gl.glVertex2f(x2 + 0.5f, y2 + 0.5f);
            Gl.glVertex2f(x1 - 0.5f, y2 + 0.5f);
            Gl.glVertex2f(x1 - 0.5f, y2 + 0.5f);
            Gl.glVertex2f(x1 - 0.5f, y1 - 0.5f);
            Gl.glEnd();
            Gl.glColor3f(1, 1, 1);
        }

        public static void DrawBox(float x1, float y1, float x2, float y2, Colour c1)
        {
            // Uses the additive-style factors ONE and SRC_ALPHA, so Alpha 0 draws opaque with
            // blending off.
            if (c1.Alpha != 0.0f) {
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_ONE, Gl.GL_SRC_ALPHA);
            }
            Gl.glColor4f(c1.Red, c1.Green, c1.Blue, c1.Alpha);
            Gl.glBegin(Gl.GL_QUADS);                 // Draw the box
            Gl.glVertex2f(x1, y1);             // UPDATED. DONT MESS!!! Tao OpenGL is upside down
            Gl.glVertex2f(x2, y1);
            Gl.glVertex2f(x2, y2);
            Gl.glVertex2f(x1, y2);
            Gl.glEnd();
            Gl.glColor4f(1, 1, 1, 1);
            if (c1.Alpha != 0.0f) {
                Gl.glDisable(Gl.GL_BLEND);
            }
        }

        /// <summary>
        /// Draws a box with the same radiation profile as DrawFilledCircle,
        /// these may however differ by a few pixels and this function should
        /// be avoided.
        /// </summary>
        /// <param name="x1">Point X</param>
        /// <param name="y1">Point Y</param>
        /// <param name="x2">Point X2</param>
        /// <param name="y2">Point Y2</param>
        /// <param name="c1">Colour</param>
        public static void DrawBoxBlend(float x1, float y1, float x2, float y2,
            Colour c1)
        {
            // Standard alpha blending, where Alpha 1 is opaque, unlike the float DrawBox above;
            // the z of 0.1 stays within Init2D's depth range.
            if (c1.Alpha != 0.0f) {
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            }
            Gl.glColor4f(c1.Red, c1.Green, c1.Blue, c1.Alpha);
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glVertex3f(x1, y1, 0.1f);
            Gl.glVertex3f(x2, y1, 0.1f);
            Gl.glVertex3f(x2, y2, 0.1f);
            Gl.glVertex3f(x1, y2, 0.1f);
            Gl.glEnd();
            Gl.glColor4f(1, 1, 1, 1);
            if (c1.Alpha != 0.0f) {
                Gl.glDisable(Gl.GL_BLEND);
            }
        }

        /// <summary>
        /// Draws a 3dish, bump button
        /// Colour 1 = border colour
        /// Colour 2 = shade colour
        /// </summary>
        public static void DrawBox(float x1, float y1, float x2, float y2, Colour c1,
            Colour c2)
        {
            // Draws a black quad over the full rectangle, then a second quad inset by one unit on
            // each side that shades from c1 at the top edge to c2 at the bottom, leaving a
            // one-unit black border. c1.Alpha decides blending with the same additive-style
            // factors as DrawBox.
            if (c1.Alpha != 0.0f) {
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_ONE, Gl.GL_SRC_ALPHA);
            }
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glColor4f(0, 0, 0, c1.Alpha);
            Gl.glVertex2f(x1, y1);
            Gl.glVertex2f(x2, y1);
            Gl.glVertex2f(x2, y2);
            Gl.glVertex2f(x1, y2);
            
            Gl.glColor4f(c1.Red, c1.Green, c1.Blue, c1.Alpha);
            Gl.glVertex2f(x1 + 1, y1 + 1);
            Gl.glColor4f(c1.Red, c1.Green, c1.Blue, c1.Alpha);
            Gl.glVertex2f(x2 - 1, y1 + 1);
            Gl.glColor4f(c2.Red, c2.Green, c2.Blue, c2.Alpha);
            Gl.glVertex2f(x2 - 1, y2 - 1);
            Gl.glColor4f(c2.Red, c2.Green, c2.Blue, c2.Alpha);
            Gl.glVertex2f(x1 + 1, y2 - 1);

            Gl.glEnd();
            Gl.glColor4f(1, 1, 1, 1);
            if (c1.Alpha != 0.0f) {
                Gl.glDisable(Gl.GL_BLEND);
            }
        }

        /// <summary>
        /// Draws a point
        /// </summary>
        /// <param name="x1">Point X</param>
        /// <param name="y1">Point Y</param>
        /// <param name="r">Radius</param>
        /// <param name="c1">Colour</param>
        public static void DrawPoint(int x1, int y1, int r, Colour c1)
        {
            // r is the point size in pixels and smoothing rounds the point; both the size and the
            // smoothing are set back to 1 and off afterwards.
            Gl.glColor4f(c1.Red, c1.Green, c1.Blue, c1.Alpha);
            Gl.glPointSize(r);
            Gl.glEnable(Gl.GL_POINT_SMOOTH);
            Gl.glBegin(Gl.GL_POINTS);
            Gl.glVertex2i(x1, y1);
            Gl.glEnd();
            Gl.glPointSize(1);
            Gl.glDisable(Gl.GL_POINT_SMOOTH);
            Gl.glColor4f(1, 1, 1, 1);
        }

        public static void DrawBox(int x1, int y1, int x2, int y2)
        {
            // Uses whatever colour and blending the caller set beforehand; nothing is changed or
            // reset here.
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glVertex2i(x1, y1);
            Gl.glVertex2i(x2, y1);
            Gl.glVertex2i(x2, y2);
            Gl.glVertex2i(x1, y2);
            Gl.glEnd();
        }

        #endregion
    }
}
