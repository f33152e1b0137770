// Stand-in for the OpenGL binding CsGL (namespace CsGL.OpenGL), which no package registry
// serves. It holds only the members that ScenePanel and SlicePanel call. The gl*, glu* and
// glut* functions draw nothing and return nothing; OpenGLControl runs InitGLContext once, when
// the control is first given its parent, and glDraw on every paint, so the panels' own code
// computes the images, zoom transforms and box geometry that these calls receive.
namespace CsGL.OpenGL
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// A control the panels draw into; no GL context is made.
	/// </summary>
	public class OpenGLControl : UserControl
	{
		private bool contextReady = false;

		protected virtual void InitGLContext()
		{
		}

		public virtual void glDraw()
		{
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			if(!contextReady && Parent != null)
			{
				contextReady = true;
				InitGLContext();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			glDraw();
		}
	}

	/// <summary>
	/// OpenGL's functions and enum values; the functions do nothing.
	/// </summary>
	public class OpenGL
	{
		public const int GL_POINTS = 0x0000;
		public const int GL_LINES = 0x0001;
		public const int GL_QUADS = 0x0007;
		public const int GL_SRC_ALPHA = 0x0302;
		public const int GL_ONE_MINUS_SRC_ALPHA = 0x0303;
		public const int GL_FRONT_AND_BACK = 0x0408;
		public const int GL_BLEND = 0x0BE2;
		public const int GL_TEXTURE_2D = 0x0DE1;
		public const int GL_UNSIGNED_BYTE = 0x1401;
		public const int GL_MODELVIEW = 0x1700;
		public const int GL_PROJECTION = 0x1701;
		public const int GL_RGBA = 0x1908;
		public const int GL_LINE = 0x1B01;
		public const int GL_FILL = 0x1B02;
		public const int GL_LINEAR = 0x2601;
		public const int GL_TEXTURE_MAG_FILTER = 0x2800;
		public const int GL_TEXTURE_MIN_FILTER = 0x2801;
		public const int GL_COLOR_BUFFER_BIT = 0x00004000;

		public static void glBegin(int mode) {}
		public static void glEnd() {}
		public static void glBindTexture(int target, uint texture) {}
		public static void glBlendFunc(int sfactor, int dfactor) {}
		public static void glClear(int mask) {}
		public static void glClearColor(float red, float green, float blue, float alpha) {}
		public static void glColor3f(float red, float green, float blue) {}
		public static void glEnable(int cap) {}
		public static void glDisable(int cap) {}
		public static void glFlush() {}
		public static void glFrustum(double left, double right, double bottom, double top, double zNear, double zFar) {}
		public static void glLoadIdentity() {}
		public static void glMatrixMode(int mode) {}
		public static void glMultMatrixf(float[] m) {}
		public static void glPointSize(float size) {}
		public static void glPolygonMode(int face, int mode) {}
		public static void glPushMatrix() {}
		public static void glPopMatrix() {}
		public static void glRotatef(float angle, float x, float y, float z) {}
		public static void glScalef(float x, float y, float z) {}
		public static void glTranslatef(float x, float y, float z) {}
		public static void glTexCoord2f(float s, float t) {}
		public static void glTexImage2D(int target, int level, int internalformat, int width, int height, int border, int format, int type, byte[] pixels) {}
		public static void glTexParameteri(int target, int pname, int param) {}
		public static void glVertex2f(float x, float y) {}
		public static void glVertex2i(int x, int y) {}
		public static void glVertex3f(float x, float y, float z) {}
		public static void glViewport(int x, int y, int width, int height) {}
	}

	/// <summary>
	/// The same functions and values under the name GL.
	/// </summary>
	public class GL : OpenGL
	{
	}

	public class GLU
	{
		public static void gluOrtho2D(double left, double right, double bottom, double top) {}
		public static void gluLookAt(double eyeX, double eyeY, double eyeZ, double centerX, double centerY, double centerZ, double upX, double upY, double upZ) {}
	}

	public class GLUT
	{
		public static void glutWireCube(double size) {}
	}
}
