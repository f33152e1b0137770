/*
 * Holds a vector or point as four floats x, y, z and w in one array; the three-value constructor
 * sets w to 0 and the four-value one takes w as given. Arithmetic methods return new objects,
 * while norm and setZ change this one. The float[] constructor keeps the caller's array and
 * getCoordRef hands out the live one, so Matrix3D reads rows and wraps its product arrays without
 * copying.
 */
using vol.geom;
using System;

namespace vol.geom 
{

    /// <summary>
    /// Ein Vektor oder Punkt in homog. Koordinanten.
    /// </summary>
    public class Vector3D
    {
        /// <summary>
        /// Arrays have DIM+1 entries, putting the homogeneous w at index 3; dotProd, length and
        /// mult loop to DIM only and leave w out.
        /// </summary>
        public const int DIM=3;

        private float[] coord=null;
        
        public Vector3D()
        {
            this.coord=new float[DIM+1];
            for (int i=0; i<DIM+1; i++)
            {
                coord[i]=0;
            }
        }

        /// <summary>
        /// With w 0, a translation matrix leaves this vector unmoved, since its offsets are
        /// multiplied by w.
        /// </summary>
        public Vector3D(float x, float y, float z)
        {
            this.coord=new float[DIM+1];
            coord[0]=x;
            coord[1]=y;
            coord[2]=z;
            coord[3]=0;
        }

        public Vector3D(float x, float y, float z, float w)
        {
            this.coord=new float[DIM+1];
            coord[0]=x;
            coord[1]=y;
            coord[2]=z;
            coord[3]=w;
        }

        /// <summary>
        /// Achtung: coord wird nicht kopiert sondern nur die Referenz.
        /// </summary>
        /// <param name="coord"></param>
        public Vector3D(float[] coord)
        {
            this.coord=coord;
        }

        public float getX()
        {
            return this.coord[0];
        }

        public float getY()
        {
            return this.coord[1];
        }

        public float getZ()
        {
            return this.coord[2];
        }

        public float getW()
        {
            return this.coord[3];
        }

        public float[] getCoordRef()
        {
            return this.coord;
        }

        public void setZ(float val)
        {
            this.coord[2]=val;
        }

        /// <summary>
        /// A fresh array, so later changes to the copy, such as norm, do not reach this vector.
        /// </summary>
        public Vector3D copy()
        {
            return new Vector3D(coord[0],coord[1],coord[2],coord[3]);
        }

        /// <summary>
        /// Multiplikation mit einem Skalar.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public Vector3D mult(float s)
        {
            // Only x, y and z are scaled and vals[3] keeps its default 0, so the result always has
            // w 0: (1,2,3,1) times 2 gives (2,4,6,0).
            float[] vals=new float[DIM+1];
            for (int i=0; i<DIM; i++)
            {
                vals[i]=coord[i]*s;    
            }
            return new Vector3D(vals);
        }

        /// <summary>
        /// Addition zweier Vektoren.
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public Vector3D add(Vector3D v)
        {
            float[] vCoord=v.getCoordRef();
            float[] vals=new float[DIM+1];
            // All four entries are summed, including w, so a point with w 1 plus a direction with
            // w 0 stays a point with w 1.
            for (int i=0; i<DIM+1; i++)
            {
                vals[i]=coord[i]+vCoord[i];    
            }
            return new Vector3D(vals);
        }

        /// <summary>
        /// Subtraktion zweier Vektoren.
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public Vector3D diff(Vector3D v)
        {
            float[] vCoord=v.getCoordRef();
            // w is subtracted too, so the difference of two points with w 1 has w 0.
            return new Vector3D(coord[0]-vCoord[0],coord[1]-vCoord[1],coord[2]-vCoord[2],coord[3]-vCoord[3]);
        }

        /// <summary>
        /// Skalarprodukt
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public float dotProd(Vector3D v)
        {
            float sum=0;
            float[] vCoord=v.getCoordRef();
            for (int i=0; i<DIM; i++)
            {
                sum+=coord[i]*vCoord[i];
            }
            return sum;
        }

        /// <summary>
        /// Kreuzprodukt
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public Vector3D crossProd(Vector3D v)
        {
            float[] vCoord=v.getCoordRef();
            // Example: (1,0,0) cross (0,1,0) gives x 0, y 0, z 1.
            float x=coord[1]*vCoord[2]-vCoord[1]*coord[2];
            float y=coord[2]*vCoord[0]-vCoord[2]*coord[0];
            float z=coord[0]*vCoord[1]-vCoord[0]*coord[1];

            return new Vector3D(x,y,z,0);
        }

        /// <summary>
        /// Länge berechnen.
        /// </summary>
        /// <returns></returns>
        public float length()
        {
            float sum=0;
            for (int j=0; j<DIM; j++)
            {
                sum+=(coord[j]*coord[j]);
            }
            // w is ignored: (3,4,0,1) has length 5.
            return ((float) Math.Sqrt(sum));
        }

        public bool isNull()
        {
            // Unlike length, this checks w too, so an origin point with w 1 is not null although
            // its length is 0.
            foreach (float e in coord)
            {
                if (e!=0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Auf Länge 1 normieren
        /// </summary>
        public void norm()
        {
            // A vector with zero x,y,z, a point at the origin too, has no direction and stays as
            // it is.
            if (length()!=0)
            {
                // Goes through mult, so the result has w 0 even for a point: (3,4,0,1) becomes
                // (0.6,0.8,0,0).
                Vector3D withoutLengthFactor=mult(1/length());
                // The array is replaced, not overwritten, so arrays taken earlier through
                // getCoordRef keep the old values.
                this.coord=withoutLengthFactor.getCoordRef();
            }
        }

        public override string ToString()
        {
            return "Vector3D ["+coord[0]+" "+coord[1]+" "+coord[2]+" "+coord[3]+"]";
        }
   }
}
