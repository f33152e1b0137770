/*
 * Shows one axis-aligned slice of a volume dataset as a textured quad in an OpenGL control, with
 * zooming, slice stepping and a readout of the value under the cursor. The dataset constructor
 * builds a linear transfer function, a SliceRender and a SliceController, renders the first slice
 * and creates a Zoom over the texture extent. The public methods change controller or zoom state
 * and then repaint with Refresh. glDraw uploads the controller's current texture data and draws it
 * under the zoom transform. Slice and intensity updates go to the parent, which these methods cast
 * to SliceViewer.
 */
using System;
using System.Windows.Forms;
using CsGL.OpenGL;
using vol.slice;

namespace vol.gui
{
	public class SlicePanel : OpenGLControl, IRenderPanel
	{
		private Zoom zoom;
		private VolDataset volData = null;
		private SliceController sc = null;
		private vol.transfer.ITransferFkt tf = null;
		private Texture2D sl = null;
		private SliceRender render = null;
		private int intensity = 0;
		private bool blending = false;
		private bool rotate = false;
		private float rot = 0.0f;
		private bool owner = false;

		/// <summary>
		/// With this constructor sc stays null, so glDraw and InitGLContext return without drawing.
		/// </summary>
		public SlicePanel()
		{
		}

		public SlicePanel(VolDataset volData)
		{
			this.volData = volData;
			this.tf = new vol.transfer.LinearFkt(volData.getMinVal(),volData.getMaxVal());
			render = new SliceRender(volData,tf);
			
			// round the extents to powers of two
			double l = Math.Log10(2);
			// Each extent is rounded to the nearest power of two in log space, so the texture may
			// be smaller than the data: 200 gives log2 7.64, rounded to 8, so 256, while 180 gives
			// 7.49, rounded to 7, so 128.
			int twidth  = (int)Math.Pow(2, (int)System.Math.Round(Math.Log10(volData.getWidth())  / l));
			int theight = (int)Math.Pow(2, (int)System.Math.Round(Math.Log10(volData.getHeight()) / l));
			int tdepth  = (int)Math.Pow(2, (int)System.Math.Round(Math.Log10(volData.getDepth())  / l));
			Console.WriteLine("x: "+twidth);
			Console.WriteLine("y: "+theight);
			Console.WriteLine("z: "+tdepth);
			sc = new SliceController(volData, render,twidth,theight,tdepth,0);
			sc.render();
			// Zoom is built only after the first render, from the extent the controller reports
			// for its texture.
			zoom = new Zoom(sc.getTexExtend());

		}

		/// <summary>
		/// Takes collaborators that are already built instead of creating them, and does no initial
		/// render.
		/// </summary>
		public SlicePanel(VolDataset volData, vol.transfer.ITransferFkt tf, SliceRender render, SliceController sc, Zoom zoom)
		{
			this.volData = volData;
			this.tf = tf;
			this.render = render;
			this.sc = sc;
			this.zoom = zoom;
		}
	
		public SliceController getSliceControllerRef()
		{
			return sc;
		}	    


		public vol.transfer.ITransferFkt getTransferFktRef(){
			return tf;
		}
	  
		public Zoom getZoomRef(){
			return zoom;
		}

		/// <summary>
		/// Only NEAREST and TRILINEAR are accepted; any other value is ignored without re-rendering.
		/// </summary>
		public void setSampleMode(int mode){
			if(mode==SliceRender.NEAREST || mode==SliceRender.TRILINEAR){
				sc.getRender().setSampleMode(mode);
				sc.render();
				Refresh();
				Focus();
			}
		}
	  
		/// <summary>
		/// The flag is only read in glDraw, but refreshImage also re-renders the slice before
		/// repainting.
		/// </summary>
		public void setBlending(bool enabled){
			blending=enabled;
			refreshImage();
		}

		/// <summary>
		/// The controller must re-render so that the uploaded texture shows the inversion before
		/// the repaint.
		/// </summary>
		public void setInverted(bool enabled){
			sc.setInverted(enabled);
			sc.render();
			Refresh();
			Focus();
		}

		public void image11(){
			zoom.image11(sc.getTexWidth(), sc.getTexHeight(),Width,Height);
			Refresh();
			Focus();
		}

		public void zoomIn(){
			// A factor of 2 zooms in; zoomOut passes 0.5.
			zoom.zoom(2);
			Refresh();
			Focus();
		}

		public void zoomOut(){
			zoom.zoom(0.5);
			Refresh();
			Focus();
		}

		public void fullScreen(){
			zoom.resetExtend();
			Refresh();
			Focus();
		}
	  
		public void moveToSlice(int number){
			sc.moveTo(number);
			Refresh();
			Focus();
		}

		/// <summary>
		/// Switching axis changes the texture size, so a fresh Zoom is built on the new extent and
		/// the parent's resolution and slice labels are updated. ySlices also calls resetExtend
		/// before image11.
		/// </summary>
		public void zSlices(){
			sc.switchTo(SliceController.Z);
			zoom = new Zoom(sc.getTexExtend());
			zoom.image11(sc.getTexWidth(), sc.getTexHeight(),Width,Height);
			SliceViewer p = (SliceViewer) Parent;
			p.showImgRes(sc.getTexWidth(),sc.getTexHeight());
			p.showSlice(sc.getSliceNumber());
			Refresh();
			Focus();
		}

		public void ySlices(){
			sc.switchTo(SliceController.Y);
			zoom = new Zoom(sc.getTexExtend());
			zoom.resetExtend();
			zoom.image11(sc.getTexWidth(), sc.getTexHeight(),Width,Height);
			SliceViewer p = (SliceViewer) Parent;
			p.showImgRes(sc.getTexWidth(),sc.getTexHeight());
			p.showSlice(sc.getSliceNumber());
			Refresh();
			Focus();
		}

		public void xSlices(){
			sc.switchTo(SliceController.X);
			zoom = new Zoom(sc.getTexExtend());
			zoom.image11(sc.getTexWidth(), sc.getTexHeight(),Width,Height);
			SliceViewer p = (SliceViewer) Parent;
			p.showImgRes(sc.getTexWidth(),sc.getTexHeight());
			p.showSlice(sc.getSliceNumber());
			Refresh();
			Focus();
		}

		public override void glDraw()
		{	
			// Without a dataset there is no slice to draw.
			if(sc==null) return;
		
			OpenGL.glClear(OpenGL.GL_COLOR_BUFFER_BIT);
			OpenGL.glMatrixMode(OpenGL.GL_MODELVIEW);
			OpenGL.glLoadIdentity();
			
			// The query uses the 0..100 ortho space that InitGLContext sets. Elements 2 and 3 are
			// scale factors and elements 0 and 1 are offsets.
			float[] zoomConv = zoom.getTransformParam(100,100);
			
			OpenGL.glScalef(zoomConv[2],zoomConv[3],1); 
			// Because the translate is issued after the scale, vertices are first shifted by the
			// negative offset and then scaled.
			OpenGL.glTranslatef(-zoomConv[0],-zoomConv[1],0);
		    
			OpenGL.glColor3f(1f,1f,1f);
		
			if(blending){
				OpenGL.glEnable( OpenGL.GL_BLEND );
				OpenGL.glBlendFunc(OpenGL.GL_SRC_ALPHA,OpenGL.GL_ONE_MINUS_SRC_ALPHA);  
			}else{
				OpenGL.glDisable( OpenGL.GL_BLEND );
			}

			OpenGL.glEnable( OpenGL.GL_TEXTURE_2D );
			OpenGL.glBindTexture( OpenGL.GL_TEXTURE_2D, (uint) sc.getTexID() );
			// The texture is uploaded again on every draw, so output from sc.render appears
			// without a separate upload step.
			GL.glTexImage2D(OpenGL.GL_TEXTURE_2D, 0, sc.getColorMode() , sc.getTexWidth(), sc.getTexHeight(), 0, OpenGL.GL_RGBA,  OpenGL.GL_UNSIGNED_BYTE, sc.getTexData());
			
			// The quad spans the whole 0..100 projection, with texture corners mapped to its
			// corners.
			OpenGL.glBegin(OpenGL.GL_QUADS);
			OpenGL.glTexCoord2f(0,0); 
			OpenGL.glVertex2i(0,0);
			OpenGL.glTexCoord2f(1,0);
			OpenGL.glVertex2i(100,0);
			OpenGL.glTexCoord2f(1,1);
			OpenGL.glVertex2i(100,100);
			OpenGL.glTexCoord2f(0,1);
			OpenGL.glVertex2i(0,100);
			OpenGL.glEnd();	
			OpenGL.glDisable( OpenGL.GL_TEXTURE_2D );
			// Blending is switched off again so that the zoom box outline is drawn unblended.
			OpenGL.glDisable( OpenGL.GL_BLEND );

			if(zoom.queryZoomActive()){
				OpenGL.glPushMatrix();
				// The box is drawn with an identity modelview, so its coordinates are in the fixed
				// 0..100 space, unaffected by zoom.
				OpenGL.glLoadIdentity();

				OpenGL.glPolygonMode(OpenGL.GL_FRONT_AND_BACK, OpenGL.GL_LINE);
				
				float[] zoomTrans = zoom.getQueryZoomBox(Width,Height,100,100);
				OpenGL.glBegin(OpenGL.GL_QUADS);
				OpenGL.glVertex2f( zoomTrans[0], zoomTrans[3]);  
				OpenGL.glVertex2f( zoomTrans[2], zoomTrans[3]);  
				OpenGL.glVertex2f( zoomTrans[2], zoomTrans[1]);  
				OpenGL.glVertex2f( zoomTrans[0], zoomTrans[1]);
				OpenGL.glEnd();	
				
				OpenGL.glPopMatrix();
				// Fill mode is restored so that the next frame's quad is drawn solid.
				OpenGL.glPolygonMode(OpenGL.GL_FRONT_AND_BACK, OpenGL.GL_FILL); 
			}
			OpenGL.glFlush();
		}
	    
		protected override void InitGLContext()
		{
			if(sc==null) return;
			OpenGL.glClearColor(0.0f, 0.0f, 0.0f, 1.0f);
			// The projection maps 0..100 on both axes to the full viewport, whatever the panel's
			// pixel size.
			OpenGL.glViewport(0,0,Width, Height);
			OpenGL.glMatrixMode( OpenGL.GL_PROJECTION );
			OpenGL.glLoadIdentity();
			GLU.gluOrtho2D(0.0d,100.0d,0.0d,100.0d);

			OpenGL.glBindTexture( OpenGL.GL_TEXTURE_2D, (uint) sc.getTexID() );
			GL.glTexImage2D(OpenGL.GL_TEXTURE_2D, 0, sc.getColorMode() , sc.getTexWidth(), sc.getTexHeight(), 0, OpenGL.GL_RGBA, OpenGL.GL_UNSIGNED_BYTE, sc.getTexData());
			// Linear filtering applies in both directions, while the sample mode set through
			// SliceRender affects how the slice itself is built.
			GL.glTexParameteri(OpenGL.GL_TEXTURE_2D,OpenGL.GL_TEXTURE_MAG_FILTER, OpenGL.GL_LINEAR);
			GL.glTexParameteri(OpenGL.GL_TEXTURE_2D,OpenGL.GL_TEXTURE_MIN_FILTER, OpenGL.GL_LINEAR);
			
		}
	    
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e); 
		}

		protected override void OnClick(EventArgs e)
		{
			Focus();
		}
	    
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if(e.Button==MouseButtons.Left){
				// The left button starts the rubber-band zoom box, dragging extends it, releasing
				// ends it, and a right-button release returns to the last zoom stage.
				zoom.queryZoomStart(e.X,e.Y);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// A flag test is used because during a move Button can hold several pressed buttons.
			if((e.Button & MouseButtons.Left) > 0){
				zoom.queryZoomDrag(e.X,e.Y,Width,Height);
				Refresh();
			}
		    
			// mouse intensity in slice
			float x = zoom.mapX(e.X,Width);
			float y = zoom.mapY(e.Y,Height);
			
			int stackMode=sc.getSliceStack();
			float val = 0.0f;
			
			// The stacks Z, Y and X match the axes chosen by zSlices, ySlices and xSlices. For
			// Y and X the screen axis is flipped against the volume depth, so the lookup
			// uses the last depth index minus the mapped coordinate, as SliceRender does.
			if(stackMode==SliceController.Z){
				val = volData.getVal2(x,y, sc.getSliceNumber());
			}else if(stackMode==SliceController.Y){
				val = volData.getVal2(x,sc.getSliceNumber(),volData.getDepth()-1-y);
			}else if(stackMode==SliceController.X){
				val = volData.getVal2(sc.getSliceNumber(),y,volData.getDepth()-1-x);
			}
			
			SliceViewer p = (SliceViewer) Parent;

			p.showIntensity(val);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
		    if(e.Button==MouseButtons.Left){
				zoom.queryZoomEnd(e.X,e.Y,Width,Height);
				Refresh();
			}
			else if(e.Button==MouseButtons.Right){
				zoom.lastZoomStage();
				Refresh();
			}
		}

		protected override void OnKeyDown(KeyEventArgs e) {
			Console.WriteLine("key");
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// A positive wheel delta moves toward the front and any other delta moves back; the
			// parent is then told the new slice number.
			if(e.Delta>0){
				sc.moveFront();
			}else{
				sc.moveBack();
			}
			
			SliceViewer p = (SliceViewer) Parent;	
			p.showSlice(sc.getSliceNumber());
			Refresh();
		}

		/// <summary>
		/// The controller re-renders first so that glDraw uploads current data.
		/// </summary>
		public void refreshImage(){
			sc.render();
			Refresh();
		}  
	}
}
