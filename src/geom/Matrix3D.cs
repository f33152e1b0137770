using vol.geom;
using System;
using System.Text;

namespace vol.geom 
{
    /// <summary>
    /// Konventionen:
    /// ==============
    /// Alle Rotationen erfolgen, sehen von einem Punkt auf der pos. Achse in Richtung Ursprung, im Uhrzeigersinn.
    /// 
    /// Mit dem Produkt der Matrizen A*B ist die Komp.-fkt der Matrix B gemeint
    /// x->A(B*x) und x->B(A*x) sind im allg. nicht gleich!
    /// 
    /// Matrizen werden als Spalten-/Zeilenvektor interpretiert. x->A*x ist A*x gemeint.
    /// x->A^T*x ist x^T*A gemeint, die Matrix ist transponiert
    /// </summary>
    public partial class Matrix3D
    {
        /// <summary>
        /// Stored row-major as elem[row,col], always 4x4; the last row and column carry the
        /// homogeneous part.
        /// </summary>
        private float[,] elem;

        public Matrix3D()
        {
            // Identity: every point and direction maps to itself, so it is a neutral start for
            // concatLeft.
            elem=new float[4,4] {{1,0,0,0},{0,1,0,0},{0,0,1,0},{0,0,0,1}};
        }

        public Matrix3D(Vector3D row1, Vector3D row2, Vector3D row3, Vector3D row4)
        {
            // Each argument becomes one row, all four homogeneous components included.
            elem=new float[4,4];
            for (int i=0; i<4; i++)
            {
                elem[0,i]=row1.getCoordRef()[i];
                elem[1,i]=row2.getCoordRef()[i];
                elem[2,i]=row3.getCoordRef()[i];
                elem[3,i]=row4.getCoordRef()[i];
            }
        }

        /// <summary>
        /// Fourth row (0,0,0,1) keeps w unchanged, so points stay points and directions stay
        /// directions.
        /// </summary>
        public Matrix3D(Vector3D row1, Vector3D row2, Vector3D row3) : this(row1,row2,row3,new Vector3D(0,0,0,1))
        {
        }

        public Matrix3D(float[,] elem)
        {
            // The caller's array is kept as is, so later writes to it change this matrix; it must
            // be 4x4.
            this.elem=elem;
        }

        /// <summary>
        /// j-te Spalte.
        /// </summary>
        /// <param name="j"></param>
        /// <returns></returns>
        public Vector3D getCol(int j)
        {
            // Returns a new array; editing the returned vector does not change the matrix.
            float[] v=new float[4];
            for (int i=0; i<4; i++)
                v[i]=elem[i,j];
            return new Vector3D(v);
        }

        /// <summary>
        /// i-te Zeile.
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public Vector3D getRow(int i)
        {
            return new Vector3D(elem[i,0],elem[i,1],elem[i,2],elem[i,3]);
        }

        /// <summary>
        /// Gives the live array; writes through it change this matrix directly.
        /// </summary>
        public float[,] getElemRef()
        {
            return this.elem;
        }

        /// <summary>
        /// Einheitsmatrix
        /// </summary>
        /// <returns>Einheitsmatrix</returns>
        public static Matrix3D identity()
        {
            return new Matrix3D();
        }

        /// <summary>
        /// Skalierung.
        /// </summary>
        /// <param name="sx"></param>
        /// <param name="sy"></param>
        /// <param name="sz"></param>
        /// <returns>Skalierungsmatrix.</returns>
        public static Matrix3D scale(float sx, float sy, float sz)
        {
            // The three-argument Vector3D sets w to 0, so the diagonal sx,sy,sz sits in the upper
            // 3x3 with w passed through.
            Vector3D v0=new Vector3D(sx,0,0);
            Vector3D v1=new Vector3D(0,sy,0);
            Vector3D v2=new Vector3D(0,0,sz);
            return new Matrix3D(v0,v1,v2);
        }
        /// <summary>
        /// Verschiebung.
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        /// <param name="dz"></param>
        /// <returns></returns>
        public static Matrix3D translate(float dx, float dy, float dz)
        {
            // The move sits in the fourth column, so only inputs with w nonzero are moved, scaled
            // by w. Example: point (1,2,3,1) with dx=5 gives x=6; direction (1,2,3,0) stays.
            Vector3D v0=new Vector3D(1,0,0,dx);
            Vector3D v1=new Vector3D(0,1,0,dy);
            Vector3D v2=new Vector3D(0,0,1,dz);
            return new Matrix3D(v0,v1,v2);
        }

        /// <summary>
        /// Drehung um Achse parallel mit z-Achse
        /// </summary>
        /// <param name="phi"></param>
        /// <returns></returns>
        public static Matrix3D rotateZ(double phi)
        {
            // Angle in radians; phi=pi/2 maps (1,0,0) to (0,1,0).
            Vector3D v0=new Vector3D((float) Math.Cos(phi), -(float) Math.Sin(phi),0);
            Vector3D v1=new Vector3D((float) Math.Sin(phi), (float) Math.Cos(phi),0);
            Vector3D v2=new Vector3D(0,0,1);
            return new Matrix3D(v0,v1,v2);
        }

        /// <summary>
        /// Drehung um Achse parallel mit x-Achse
        /// </summary>
        /// <param name="phi"></param>
        /// <returns></returns>
        public static Matrix3D rotateX(double phi)
        {
            Vector3D v0=new Vector3D(1,0,0);
            // The sine signs here are the opposite of rotateY's, so both axes are not turned the
            // same way for the same phi.
            Vector3D v1=new Vector3D(0,(float) Math.Cos(phi), (float) -Math.Sin(phi));
            Vector3D v2=new Vector3D(0,(float) Math.Sin(phi), (float) Math.Cos(phi));
            return new Matrix3D(v0,v1,v2);
        }

        /// <summary>
        /// Drehung um Achse parallel mit y-Achse
        /// </summary>
        /// <param name="phi"></param>
        /// <returns></returns>
        public static Matrix3D rotateY(double phi)
        {
            // Angle in radians; cos and sin are cast to float, so results carry single-precision
            // rounding.
            Vector3D v0=new Vector3D((float) Math.Cos(phi),0,(float) Math.Sin(phi));
            Vector3D v1=new Vector3D(0,1,0);
            Vector3D v2=new Vector3D((float) -Math.Sin(phi),0,(float) Math.Cos(phi));
            return new Matrix3D(v0,v1,v2);
        }

        public static Matrix3D rotateXYZ(double phi, Vector3D axis)
        {
            // Works on a copy so the caller's axis is not normalised in place.
            Vector3D w=axis.copy();
            w.norm();
            
            float w0=w.getX();
            double w1=w.getY();
            double w2=w.getZ();

            // Length of the axis part in the y-z plane; zero means the axis lies on the x-axis,
            // handled by a plain rotateX, turned back for the negative x-axis.
            double val=Math.Sqrt(w1*w1+w2*w2);
            if (val==0)
                return Matrix3D.rotateX(w0<0 ? -phi : phi);

            // Signed angle about x that brings the axis into the x-z plane, onto positive z.
            double psi=Math.Atan2(w1,w2);
            // Signed angle between the axis and the y-z plane, positive for a positive x part.
            double delta=Math.Atan2(w0,val);

            Matrix3D rotX1=Matrix3D.rotateX(psi);
            Matrix3D rotY1=Matrix3D.rotateY(-delta);

            Console.WriteLine("rotX1: "+rotX1);
            Console.WriteLine("rotY1: "+rotY1);
            

            Matrix3D rotX2=Matrix3D.rotateX(-psi);
            Matrix3D rotY2=Matrix3D.rotateY(delta);
            Console.WriteLine("rotX2: "+rotX2);
            Console.WriteLine("rotY2: "+rotY2);

            
            // Order matters: concatLeft builds X2*Y2*Z*Y1*X1, so rotX1 is applied first to a
            // vector and rotX2 last.
            Matrix3D m=new Matrix3D();
            m.concatLeft(rotX1);
            m.concatLeft(rotY1);
            m.concatLeft(rotateZ(phi));
            m.concatLeft(rotY2);
            m.concatLeft(rotX2);

            Console.WriteLine(m);
            Console.WriteLine("zrot: "+rotateY(phi));
            
            return m;
        }

        /// <summary>
        /// Matrix mal Vektor, alle vier Komponenten.
        /// </summary>
        /// <param name="v"></param>
        /// <returns>neuer Vektor A*v</returns>
        public Vector3D mult(Vector3D v)
        {
            float[] c=v.getCoordRef();
            float[] r=new float[4];
            for (int i=0; i<4; i++)
                for (int j=0; j<4; j++)
                    r[i]+=elem[i,j]*c[j];
            return new Vector3D(r);
        }

        /// <summary>
        /// this=this*m, m wirkt also zuerst auf einen Vektor.
        /// </summary>
        /// <param name="m"></param>
        public void concat(Matrix3D m)
        {
            setProduct(elem,m.getElemRef());
        }

        /// <summary>
        /// this=m*this, m wirkt also zuletzt auf einen Vektor.
        /// </summary>
        /// <param name="m"></param>
        public void concatLeft(Matrix3D m)
        {
            setProduct(m.getElemRef(),elem);
        }

        /// <summary>
        /// Writes a*b into elem in place, so references from getElemRef stay live.
        /// </summary>
        private void setProduct(float[,] a, float[,] b)
        {
            float[,] p=new float[4,4];
            for (int i=0; i<4; i++)
                for (int j=0; j<4; j++)
                    for (int k=0; k<4; k++)
                        p[i,j]+=a[i,k]*b[k,j];
            Array.Copy(p,elem,16);
        }

        /// <summary>
        /// One row per line, elements separated by spaces.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb=new StringBuilder();
            sb.Append("Matrix3D: [\n");
            for (int i=0; i<4; i++)
            { 
                for (int j=0; j<4; j++)
                {
                    sb.Append(elem[i,j]+" ");
                }
                sb.Append("\n");
            }
            sb.Append("]");
            return sb.ToString();
        }


    }
}
