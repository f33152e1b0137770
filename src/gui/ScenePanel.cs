using System;
using CsGL.OpenGL;
using System.Windows.Forms;
using System.Drawing;

using vol.scene;
using vol.geom;
using vol.raycast;
using vol.transfer;
using vol.shading;

namespace vol.gui
{
    /// <summary>
    /// A OpenGL control for rendering scenes and images.
    /// </summary>
    public class ScenePanel: OpenGLControl, IRenderPanel
    {
      //----- constants -----
      /// <summary>
      /// View mode: scene.
      /// </summary>
      public const int SCENE = 0;
      /// <summary>
      /// View mode: image.
      /// </summary>
      public const int IMAGE = 1;
      private const int SCENE_IMAGE = 2;

      /// <summary>
      /// Camera projection mode: parallel.
      /// </summary>
      public const int PARALLEL = 0;
      private const int PERSPECTIVE = 1;

      /// <summary>
      /// View mode.
      /// </summary>
      public enum view{SCENE, IMAGE}
      /// <summary>
      /// Camera projection mode.
      /// </summary>
      public enum projection{PARALLEL, PERSPECTIVE}
      /// <summary>
      /// Render method.
      /// </summary>
      public enum method{FIRST_HIT, COMPOSITING, AVERAGE, MIP}

      private int viewMode=IMAGE; //the view mode to use
      private int proj=PARALLEL; //the projection mode to use
      private float[] camPos=null; //position of camera
      private float scale=1f; //scale for scene view
      private float rotX=0f; //rotation of box for scene view
      private float rotY=0f; //rotation of box for scene view

      private VolDataset volData=null; //volume data
      private ITransferFkt tf=null; //transfer function

      private Camera c=null; //camera model
      private bool cameraMode=false; //messages camera changes

      private ViewPlane vp=null; //view plane
      private Light light=null; //a light source
      private RayCaster rc=null; //raycaster 
      private Ray r=null; //a ray
      private VolumeBox2 box=null; //the volume data box

      private Zoom zoom; //image zoom and pan settings

      private Texture2D tex=null; //the image to display

      private PhongShader ps=null; //phong illumination
      private IShader shader=null; //render method

      private bool rendering=false; //whether an image is currently rendered
      private Point mousePos; //mouse position when first click

      /// <summary>
      /// Creates a render scene panel.
      /// </summary>
      public ScenePanel()
      {
      }

      /// <summary>
      /// Creates a render scene panel.
      /// </summary>
      /// <param name="volData">the volume dataset to render</param>
      public ScenePanel(VolDataset volData)
      {
        // Only this constructor creates a transfer function. With the parameterless one, tf stays
        // null and is passed to the shaders as null.
        this.volData=volData;
        tf=new LinearFkt(volData.getMinVal(),volData.getMaxVal());
      }
      /// <summary>
      /// Get the transfer function object.
      /// </summary>
      public ITransferFkt getTransferFktRef()
      {
        return tf;
      }
      /// <summary>
      /// Get the texture object.
      /// </summary>
      /// <returns></returns>
      public Texture2D getTexRef()
      {
        return tex;
      }
      /// <summary>
      /// Switch on and off gradient calculation based shading.
      /// </summary>
      /// <param name="enabled">whether gradient shading is enabled</param>
      public void setGradientCalc(bool enabled)
      {
        try
        {
          ((Compositing)this.shader).setGradientDependency(enabled);
          //----- refresh the image -----
          this.refreshImage();
        }
        catch(InvalidCastException ice)
        {
          System.Console.WriteLine(ice);
        }
      }
      /// <summary>
      /// Set the view mode, e.g. ScenePanel.IMAGE or ScenePanel.SCENE.
      /// </summary>
      public void setViewMode(int viewMode)
      {
        // Out-of-range values keep the current mode, but the image is still re-rendered.
        if(viewMode>=SCENE && viewMode<=SCENE_IMAGE)
          this.viewMode=viewMode;
        this.refreshImage();
        this.Focus();
      }
      /// <summary>
      /// Get the view mode, e.g. ScenePanel.IMAGE or ScenePanel.SCENE.
      /// </summary>
      public int getViewMode()
      {
        return this.viewMode;
      }
      /// <summary>
      /// Get the camera reference.
      /// </summary>
      public Camera getCameraRef()
      {
        return this.c;
      }
      /// <summary>
      /// Switch on/off phong shading.
      /// </summary>
      /// <param name="enabled">whether phong shading is enabled</param>
      public void setPhongShading(bool enabled)
      {
        if(enabled)
          this.ps=new PhongShader(this.c,this.light,55,this.box.getMappingInvMatrixRef());
        else
          this.ps=null;
        this.shader.setIlluminator(ps);
        this.refreshImage();
      }
      /// <summary>
      /// Set the render method, e.g. ScenePanel.Compositing or ScenePanel.MIP
      /// </summary>
      /// <param name="mode">render method to use</param>
      public void setRenderMethod(method mode)
      {
        switch(mode)
        {
          case method.FIRST_HIT:
            // The first-hit shader takes a lower sample rate of 15 and two threshold values, where
            // the other methods use 20.
            this.shader=new FirstHit(this.volData,15,tf,2500f,4000f,ps);
            this.refreshImage();  
            break;
          case method.COMPOSITING:
            this.shader=new Compositing(this.volData,20,tf,ps);
            this.refreshImage();  
            break;
          case method.AVERAGE:
            this.shader=new Average(this.volData,20,tf,ps);
            this.refreshImage();  
            break;
          case method.MIP:
            // MIP is always built without an illuminator, so Phong shading has no effect on it.
            this.shader=new MIP(this.volData,20,tf,null);
            this.refreshImage();  
            break;
        }
        this.Focus();
      }
      /// <summary>
      /// Set the gradient dependency of opacity, set to value >0 to enable, 
      /// higher value means more intense effect (0 to 16).
      /// </summary>
      public void setGradientDependency(float factor)
      {
        try
        {
          ((Compositing)this.shader).setGradientDependency(factor);
          //----- refresh the image -----
          this.refreshImage();
        }
        catch(InvalidCastException ice)
        {
          System.Console.WriteLine(ice);
        }
      }
      /// <summary>
      /// Zooms the image to a 1:1 scale.
      /// </summary>
      public void image11()
      {
        zoom.image11(tex.getWidth(),tex.getHeight(),this.Width,this.Height);
        this.Refresh();
        this.Focus();
      }
      /// <summary>
      /// Zooms into the image.
      /// </summary>
      public void zoomIn()
      {
        zoom.zoom(2.0);
        this.Refresh();
        this.Focus();
      }
      /// <summary>
      /// Zooms out of the image.
      /// </summary>
      public void zoomOut()
      {
        zoom.zoom(0.5);
        this.Refresh();
        this.Focus();
      }
      /// <summary>
      /// Adpats the zoom so that image fits entire window. 
      /// </summary>
      public void fullScreen()
      {
        zoom.resetExtend();
        this.Refresh();
        this.Focus();
      }

      //---------- initializing GL context ---------------------------
      protected override void InitGLContext() 
      {
        GL.glClearColor(0.0f, 0.0f, 0.0f, 1.0f);
        
        //----- init viewport -----
        GL.glViewport(0, 0, this.Width, this.Height);

        //----- init perspective -----
        GL.glMatrixMode (GL.GL_PROJECTION);
        GL.glLoadIdentity ();
        GL.glFrustum (-1.0, 1.0, -1.0, 1.0,1.5, 20.0);
          
        //----- morph back to modeling transformations -----
        GL.glMatrixMode (GL.GL_MODELVIEW);

        //----- camera position -----                
        this.camPos=new float[]{2f,5f,10f};

        //---------- initialzing the image ---------------
        //----- create camera -----
        this.c=new Camera();
        // The camera is placed 10 units back from the origin, looking at the volume's centre.
        this.c.move(-10);
        this.c.setLookAt(new Vector3D(0,0,0,1));
        //----- contact orthogonal to camera -----
        this.vp=new ViewPlane(5,5,8);
        //----- create volume box -----
        this.box=new VolumeBox2(this.volData);
        //----- create raycaster -----
        this.rc=new RayCaster(this.c,this.vp,this.box);
        // Interactive renders stay at 64x64 to keep feedback fast; renderHighQuality raises this
        // to 256x256 for a single render.
        this.rc.setImgResolution(64,64);
        //----- create a scene -----
        this.light=new Light(new Vector3D(0f,-0.6f,-0.8f),
                             new Vector3D(1,1,1));
        //----- create a shader -----
        this.shader=new MIP(this.volData,20,tf,null);
        //----- create a image instance (called Texture) -----
        this.tex=rc.render(shader,null);
        //----- zoom instance -----
        this.zoom=new Zoom(0,0,this.tex.getWidth(),this.tex.getHeight());
        // The zoom is sized to the first image; later renders at other resolutions keep these
        // bounds.
        this.zoom.resetExtend();
        //----- create a texture in OpenGL -----
        GL.glTexParameteri(GL.GL_TEXTURE_2D,GL.GL_TEXTURE_MAG_FILTER, GL.GL_LINEAR);
        GL.glTexParameteri(GL.GL_TEXTURE_2D,GL.GL_TEXTURE_MIN_FILTER, GL.GL_LINEAR);      
      }

      //-------- render current image ----------
      private void renderImage()
      {
        //----- clear color buffer -----
        GL.glClear (GL.GL_COLOR_BUFFER_BIT);
        
        GL.glMatrixMode(GL.GL_PROJECTION);
        GL.glLoadIdentity();
        // A fixed 0..100 coordinate space keeps the quad and the zoom parameters independent of
        // both window size and image resolution.
        GLU.gluOrtho2D(0,100,0,100);

        //----- save mode back -----
        GL.glMatrixMode(GL.GL_MODELVIEW);
        //----- load identity -----                  
        GL.glLoadIdentity();
        
        //----- zoom, pan -----
        float[] p=this.zoom.getTransformParam(100,100);
        
        //--- scaling operation ---
        GL.glScalef(p[2],p[3],1);
        //--- translation operation ---
        GL.glTranslatef(-p[0],-p[1],0);
                                     
        //----- draw quad and texture it -----
        //----- copy image into texture memory -----
        GL.glEnable(GL.GL_TEXTURE_2D);
        GL.glBindTexture(GL.GL_TEXTURE_2D,(uint)tex.getID());
        // The texture is uploaded again on every draw, so a freshly rendered tex shows up without
        // any separate upload step.
        GL.glTexImage2D(GL.GL_TEXTURE_2D,0, tex.getColorMode(), tex.getWidth(), 
                       tex.getHeight(),0,GL.GL_RGBA,GL.GL_UNSIGNED_BYTE,tex.getData());
        
        //----- draw quad -----
        GL.glColor3f(1f,1f,1f); 
        GL.glBegin(GL.GL_QUADS);
        GL.glTexCoord2f(0f,0f);
        GL.glVertex2f(0,0);
        GL.glTexCoord2f(1f,0f);
        GL.glVertex2f(100,0);  
        GL.glTexCoord2f(1f,1f);
        GL.glVertex2f(100,100);   
        GL.glTexCoord2f(0f,1f);
        GL.glVertex2f(0,100); 
        GL.glEnd();         
        GL.glDisable(GL.GL_TEXTURE_2D);

        //----- query zoom box -----
        if(this.zoom.queryZoomActive())
        {
          GL.glPushMatrix();
          // The query box is drawn without the zoom and pan transform because its corners are
          // already given in the 0..100 panel space.
          GL.glLoadIdentity();           

          //----- draw query zoom window -----
          GL.glPolygonMode (GL.GL_FRONT_AND_BACK, GL.GL_LINE );            
          float[] b=this.zoom.getQueryZoomBox(this.Width,this.Height,
                                            100,100);
          GL.glBegin(GL.GL_QUADS);
          GL.glVertex2f(b[0],b[3]);
          GL.glVertex2f(b[2],b[3]);  
          GL.glVertex2f(b[2],b[1]);   
          GL.glVertex2f(b[0],b[1]); 
          GL.glEnd();
          GL.glPopMatrix();
          GL.glPolygonMode (GL.GL_FRONT_AND_BACK, GL.GL_FILL);               
        } 
      }

      /// <summary>
      /// Draw the present scene.
      /// </summary>
      public override void glDraw()
      {        
        if(this.viewMode==SCENE)
          this.renderScene();
        else if(this.viewMode==IMAGE)
          this.renderImage();
      }

      /// <summary>
      /// Render a high quality image.
      /// </summary>
      public void renderHighQuality()
      {
        //----- create high quality image -----
        rc.setImgResolution(256,256);
        shader.setSampleRate(120);
        shader.setSampleMode(Shader.TRILINEAR);
        this.refreshImage();

        //----- switch back -----       
        rc.setImgResolution(64,64);
        // Restores the rate the shader is built with: 15 for first hit, 20 for the others.
        shader.setSampleRate(shader is FirstHit ? 15 : 20);
        shader.setSampleMode(Shader.NEAREST);

        //----- notify parent -----
        SceneViewer viewer=(SceneViewer)this.Parent;
        viewer.finishedRendering();
        this.Focus();
      }

      private void renderScene()
      {
        //----- clear color buffer -----
        GL.glClear (GL.GL_COLOR_BUFFER_BIT);

        //----- modify view -----
        GL.glMatrixMode (GL.GL_PROJECTION);
        GL.glLoadIdentity ();             
        GL.glFrustum (-1.0, 1.0, -1.0, 1.0,1.5, 20.0);
        GL.glMatrixMode (GL.GL_MODELVIEW);
        GL.glLoadIdentity();            
        GLU.gluLookAt(camPos[0],camPos[1],camPos[2],0,0,0,0,1,0);
        GL.glScalef(this.scale,this.scale,this.scale);
        GL.glRotatef(rotX,1,0,0);
        GL.glRotatef(rotY,0,1,0);

        //----- draw the axis -----
        GL.glColor3f(0.2f,0.2f,0.2f);
        GL.glBegin(GL.GL_LINES);
        GL.glVertex3f(0.0f,0f,0.0f);
        GL.glVertex3f(10f,0.0f,0.0f);
        GL.glVertex3f(0.0f,0f,0.0f);
        GL.glVertex3f(0.0f,10f,0.0f);
        GL.glVertex3f(0.0f,0f,0.0f);
        GL.glVertex3f(0.0f,0f,-10f);
        GL.glEnd ();

        //----- draw camera position -----
        GL.glColor3f(1,0,1);
        GL.glPushMatrix();
        // The camera's z is negated here and everywhere else in the scene view, so camera-space
        // points line up with the GL frame; the axis drawn to -10 on z follows the same flip.
        GL.glTranslatef(c.getPos().getX(),c.getPos().getY(),
          -c.getPos().getZ());
        GLUT.glutWireCube(0.1);
        GL.glPopMatrix();
       
        //----- draw light position -----
        GL.glColor3f(1,1,0);
        GL.glPushMatrix();
        // The light direction is scaled by 5 so its marker sits away from the origin: a direction
        // of (0, -0.6, -0.8) is drawn at (0, -3, 4).
        GL.glTranslatef(light.getDirRef().getX()*5,light.getDirRef().getY()*5,
                          -light.getDirRef().getZ()*5);
        GLUT.glutWireCube(0.1);
        GL.glPopMatrix();

        //----- draw camera frame ----------
        GL.glColor3f(0.6f,0.6f,0.6f);
        //----- apper left p0 -----
        Vector3D p0=c.getPos();
        Vector3D[] cameraExtends=c.getViewExtend(vp);
        GL.glEnable(GL.GL_TEXTURE_2D);
        GL.glEnable(GL.GL_BLEND);
        GL.glBlendFunc(GL.GL_SRC_ALPHA,GL.GL_ONE_MINUS_SRC_ALPHA);       
        GL.glBindTexture(GL.GL_TEXTURE_2D,(uint)tex.getID());
        //----- load image into texture memory -----
        GL.glTexImage2D(GL.GL_TEXTURE_2D,0,tex.getColorMode(),tex.getWidth(),
                                tex.getHeight(),0,GL.GL_RGBA,GL.GL_UNSIGNED_BYTE,tex.getData());
        GL.glColor3f(1f,1f,1f);
        GL.glBegin(GL.GL_QUADS);
        GL.glTexCoord2f(0f,0f);
        GL.glVertex3f(cameraExtends[0].getX(),cameraExtends[0].getY(),-cameraExtends[0].getZ());
        GL.glTexCoord2f(1f,0f);
        GL.glVertex3f(cameraExtends[1].getX(),cameraExtends[1].getY(),-cameraExtends[1].getZ());
        GL.glTexCoord2f(1f,1f);
        GL.glVertex3f(cameraExtends[2].getX(),cameraExtends[2].getY(),-cameraExtends[2].getZ());
        GL.glTexCoord2f(0f,1f);
        GL.glVertex3f(cameraExtends[3].getX(),cameraExtends[3].getY(),-cameraExtends[3].getZ());
        GL.glEnd();
        GL.glDisable(GL.GL_BLEND);
        GL.glDisable(GL.GL_TEXTURE_2D);
        //----- draw outer frame -----
        GL.glPolygonMode (GL.GL_FRONT_AND_BACK, GL.GL_LINE);
        GL.glBegin(GL.GL_QUADS);
        GL.glVertex3f(cameraExtends[0].getX(),cameraExtends[0].getY(),-cameraExtends[0].getZ());
        GL.glVertex3f(cameraExtends[1].getX(),cameraExtends[1].getY(),-cameraExtends[1].getZ());
        GL.glVertex3f(cameraExtends[2].getX(),cameraExtends[2].getY(),-cameraExtends[2].getZ());
        GL.glVertex3f(cameraExtends[3].getX(),cameraExtends[3].getY(),-cameraExtends[3].getZ());
        GL.glEnd();
        GL.glPolygonMode (GL.GL_FRONT_AND_BACK, GL.GL_FILL);           
        GL.glColor3f(0.6f,0.6f,0.6f);
        //----- draw connecting lines -----
        GL.glBegin(GL.GL_LINES);
        GL.glVertex3f(p0.getX(),p0.getY(),-p0.getZ());
        GL.glVertex3f(cameraExtends[0].getX(),cameraExtends[0].getY(),-cameraExtends[0].getZ());
        GL.glVertex3f(p0.getX(),p0.getY(),-p0.getZ());
        GL.glVertex3f(cameraExtends[1].getX(),cameraExtends[1].getY(),-cameraExtends[1].getZ());
        GL.glVertex3f(p0.getX(),p0.getY(),-p0.getZ());
        GL.glVertex3f(cameraExtends[3].getX(),cameraExtends[3].getY(),-cameraExtends[3].getZ());
        GL.glVertex3f(p0.getX(),p0.getY(),-p0.getZ());
        GL.glVertex3f(cameraExtends[2].getX(),cameraExtends[2].getY(),-cameraExtends[2].getZ());
        GL.glEnd();
        
        //----- draw box -----
        GL.glPushMatrix();  
        float[] glmat=new float[16];
        float[,] f=box.getModelMatrixRef().getElemRef();
        int i,j;
        // The box matrix is transposed into glmat because GL expects column-major order; glmat[1]
        // takes f[1,0], for example.
        for(i=0;i<4;i++)
          for(j=0;j<4;j++)
            glmat[i*4+j]=f[j,i];      
        GL.glMultMatrixf(glmat);    
        // The extra factor of 2 turns the box's half-extents into the full edge length of the unit
        // wire cube.
        GL.glScalef(box.getScaleX()*2,box.getScaleY()*2,box.getScaleZ()*2);
        GLUT.glutWireCube(1);
        GL.glPopMatrix();
        
        //----- draw ray -----       
        r=rc.calcParallelRay(50,20);
        GL.glColor3f(1,1,1);
        Vector3D v=r.getP0();
        Vector3D w=r.getV();
        w=v.add(w.mult(20));     
        GL.glBegin(GL.GL_LINES);
        GL.glVertex3f(v.getX(),v.getY(),-v.getZ());
        GL.glVertex3f(w.getX(),w.getY(),-w.getZ());
        GL.glEnd(); 

        //----- draw intersection -----
        Vector3D[] intersections=box.calcIntersections(r);
        if(intersections!=null)
        {
          // These write the entry and exit points to the console on every scene redraw.
          System.Console.WriteLine("in: "+intersections[2]);
          System.Console.WriteLine("out: "+intersections[3]);
          GL.glColor3f(1,0,0);
          GL.glPointSize(2);
          GL.glBegin(GL.GL_POINTS);
          GL.glVertex3f(intersections[2].getX(),intersections[2].getY(),-intersections[2].getZ());
          GL.glVertex3f(intersections[3].getX(),intersections[3].getY(),-intersections[3].getZ());  
          GL.glEnd();   
        }                               
      }

      /// <summary>
      /// Renders the image and refreshes the panel.
      /// </summary>
      public void refreshImage()
      {
        // Re-entrancy guard: a key or mouse event that arrives while a render is running is
        // dropped rather than queued, so rapid input skips frames instead of stacking renders.
        if(!this.rendering)
        {
          //----- set flag -----
          this.rendering=true;
          //----- refresh image -----
          this.tex=rc.render(shader,ps);   
          //----- refresh panel -----
          this.Refresh();
          //----- reset flag -----
          this.rendering=false; 
          //----- update viewer -----
          SceneViewer viewer=(SceneViewer)this.Parent;
          viewer.showImgRes(tex.getWidth(),tex.getHeight());
        }
      }

      //--------- events ---------------
      protected override void OnClick(EventArgs e)
      {
        this.Focus();
      }   

      protected override void OnMouseDown(MouseEventArgs e)
      {
        if(this.viewMode==IMAGE && e.Button==MouseButtons.Left)
          zoom.queryZoomStart(e.X,e.Y);
        //----- a right drag turns the box from here -----
        if(e.Button==MouseButtons.Right)
          mousePos=new Point(e.X,e.Y);
      }

      protected override void OnMouseMove(MouseEventArgs e)
      {
        if(this.viewMode==IMAGE)
        {
          // A left-button drag grows the zoom query rectangle; the zoom is applied on mouse-up.
          if((e.Button&MouseButtons.Left)>0)
          {
            zoom.queryZoomDrag(e.X,e.Y,this.Width,this.Height);
            this.Refresh();
          }
          if((e.Button&MouseButtons.Right)>0 && !this.rendering)
          {
            // mousePos is set on the right press and moved along here, so each step turns the
            // box by the pointer's move since the last one.
            int deltaX=e.X-mousePos.X;
            int deltaY=e.Y-mousePos.Y;
            
            // Each pixel of drag turns the box by 0.04 in the units rotateY takes, so a 25 pixel
            // drag turns it by 1.
            box.rotateY(deltaX*0.04f);
            box.rotateX(-deltaY*0.04f);
            mousePos.X=e.X;
            mousePos.Y=e.Y;
                     
            refreshImage();
          }
        }
      }

      protected override void OnMouseUp(MouseEventArgs e)
      {   
        if(this.viewMode==IMAGE)
        {
          if(e.Button==MouseButtons.Left)
          {
            zoom.queryZoomEnd(e.X,e.Y,this.Width,this.Height);
            this.Refresh();
            return;
          }
          if(e.Button==MouseButtons.Middle)
            return;
          if(e.Button==MouseButtons.Right)
          {
            zoom.lastZoomStage();
            this.Refresh();
          }                  
        }          
      }

      protected override void OnMouseWheel(MouseEventArgs e)
      {
        if(this.viewMode==IMAGE)
        {
          // Wheel up shrinks the view plane by 0.5 on each side, which zooms in, down to 0.5.
          if(e.Delta>0)
            vp.setSize(Math.Max(0.5f,vp.getWidth()-0.5f),Math.Max(0.5f,vp.getHeight()-0.5f));
          else
            vp.setSize(vp.getWidth()+0.5f,vp.getHeight()+0.5f);
          this.refreshImage();
        }
      }

      protected override void OnKeyDown(KeyEventArgs e)
      {
        System.Console.WriteLine("key down");
        if(e.KeyCode==Keys.Left)
        {
          System.Console.WriteLine(e.KeyCode);
          rotY+=4;
          cameraMode=false;
          this.Refresh();
        }
        if(e.KeyCode==Keys.Right)
        {
          rotY-=4;
          cameraMode=false;
          this.Refresh();
        }  
        System.Console.WriteLine("key");
      }

      protected override void OnKeyPress(KeyPressEventArgs e)
      {
        switch(e.KeyChar)
        {
          case 'q':
            if(this.viewMode==IMAGE)
              this.renderHighQuality();
            break; 
          case '+':
            // This scale only affects the scene overview, not the image zoom.
            scale*=2;
            this.Refresh();
            break;
          case '-':
            scale*=0.5f;
            this.Refresh();
            break; 
          case 'd':
            rotY-=4;
            cameraMode=false;
            this.Refresh();
            break;
          case 'a':
            rotY+=4;
            cameraMode=false;
            this.Refresh();
            break;   
          case 'w':
            rotX-=4;
            cameraMode=false;
            this.Refresh();
            break;
          case 's':
            rotX+=4;
            cameraMode=false;
            this.Refresh();
            break;                                               
          case 't':  
            if(!this.rendering)
            {
              c.move(0.5f);
              this.refreshImage();
            }
            break;
          case 'g':  
            if(!this.rendering)
            {
              c.move(-0.5f);
              this.refreshImage();
            }
            break;      
          case 'h':   
            if(!this.rendering)
            {
              box.rotateY(-0.2f);
              this.refreshImage();
            }
            break; 
          case 'f':  
            if(!this.rendering)
            {
              box.rotateY(0.2f);
              this.refreshImage();
            }
            break; 
          case 'u':  
            if(!this.rendering)
            {
              box.rotateX(0.2f);
              this.refreshImage();
            }
            break;
          case 'j':  
            if(!this.rendering)             
            {  
              box.rotateX(-0.2f);
              this.refreshImage();
            }
            break; 
          case 'r':  
            if(!this.rendering)
            {
              c.rotateUp(0.2f);
              this.refreshImage();
            }
            break;
          case 'z':  
            if(!this.rendering)
            {
              c.rotateUp(-0.2f);
              this.refreshImage();
            }
            break;
          case 'c':  
            if(this.viewMode==SCENE)
            {
              this.cameraMode=true;
              this.Refresh();
            }
            break;  
          case 'y':  
            light.rotX(-0.2f);
            this.refreshImage();
            break;
          case 'x':   
            light.rotX(0.2f);
            this.refreshImage();
            break;
          case 'v':   
            light.rotY(0.2f);
            this.refreshImage();
            break;
          case 'b':
            light.rotY(-0.2f);
            this.refreshImage();
            break;      
          case 'm':  
            // Cycles SCENE, then IMAGE, then back to SCENE; SCENE_IMAGE is skipped.
            viewMode++;
            if(this.viewMode==SCENE_IMAGE)
              this.viewMode=SCENE;
            this.Refresh();
            break;
          case ',':   
            break;        
          case 'e':        
            break;
          case 'i':
            break;
          case 'k':
            break;
          case 'l':
            break;
          case 'n':
            break;     
          case 'o':
            break;
          case 'p':
            break;
        }
        // Once 'c' has been pressed in scene view, the overview camera follows the render camera
        // after every key until a rotation key clears the mode.
        if(cameraMode)
        {
          camPos[0]=c.getPos().getX();
          camPos[1]=c.getPos().getY();
          camPos[2]=-c.getPos().getZ();
        }
        
        System.Console.WriteLine("keypress");
      }       
    }
}
