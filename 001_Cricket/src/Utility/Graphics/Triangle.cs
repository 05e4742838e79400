/*
 * Triangle stores three vertices, each with its own colour and texture coordinate, in three-slot
 * arrays where index 0, 1 and 2 match vertices A, B and C. The constructors differ only in which
 * arrays they fill from arguments and which get fresh default objects. GetNormal and GetPlane use
 * only the vertex array, so colours and texture coordinates never affect them.
 */
using System;
using Cricket.Utility.Maths;

namespace Utility.Graphics
{
    class Triangle
    {
        /// <summary>
        /// A, B, C, GetNormal and GetPlane read slots 0 to 2 directly, so this array must hold at
        /// least three entries.
        /// </summary>
        Vector3D[] point;
        Colour[] colour;
        TextureCoordinate[] texture;

        /// <summary>
        /// Allocates the three arrays but fills no slot, so each entry holds its element type's
        /// default value until it is assigned.
        /// </summary>
        public Triangle()
        {
            point = new Vector3D[3];
            colour = new Colour[3];
            texture = new TextureCoordinate[3];
        }

        /// <summary>
        /// Keeps the given vertex references and gives each vertex its own newly constructed Colour
        /// and TextureCoordinate.
        /// </summary>
        public Triangle(Vector3D a, Vector3D b, Vector3D c)
        {
            point = new Vector3D[3];
            point[0] = a;
            point[1] = b;
            point[2] = c;

            colour = new Colour[3];
            colour[0] = new Colour();
            colour[1] = new Colour();
            colour[2] = new Colour();

            texture = new TextureCoordinate[3];
            texture[0] = new TextureCoordinate();
            texture[1] = new TextureCoordinate();
            texture[2] = new TextureCoordinate();
        }

        public Triangle(Vector3D a, Vector3D b, Vector3D c, Colour ca, Colour cb, Colour cc)
        {
            point = new Vector3D[3];
            point[0] = a;
            point[1] = b;
            point[2] = c;

            colour = new Colour[3];
            colour[0] = ca;
            colour[1] = cb;
            colour[2] = cc;

            texture = new TextureCoordinate[3];
            texture[0] = new TextureCoordinate();
            texture[1] = new TextureCoordinate();
            texture[2] = new TextureCoordinate();
        }

        public Triangle(Vector3D a, Vector3D b, Vector3D c, Colour ca, Colour cb, Colour cc, 
            TextureCoordinate ta, TextureCoordinate tb, TextureCoordinate tc)
        {
            point = new Vector3D[3];
            point[0] = a;
            point[1] = b;
            point[2] = c;

            colour = new Colour[3];
            colour[0] = ca;
            colour[1] = cb;
            colour[2] = cc;

            texture = new TextureCoordinate[3];
            texture[0] = ta;
            texture[1] = tb;
            texture[2] = tc;
        }

        /// <summary>
        /// The setter replaces the whole array with no length check, and the getter returns the
        /// field itself, so writes through the returned array change this triangle.
        /// </summary>
        public Vector3D[] Point
        {
            get { return point; }
            set { point = value; }
        }

        public Colour[] Colour
        {
            get { return colour; }
            set { colour = value; }
        }

        public TextureCoordinate[] Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        public Vector3D A
        {
            get { return point[0]; }
            set { point[0] = value; }
        }

        public Vector3D B
        {
            get { return point[1]; }
            set { point[1] = value; }
        }

        public Vector3D C
        {
            get { return point[2]; }
            set { point[2] = value; }
        }

        /// <summary>
        /// Crosses the two edges that Sub produces from vertex A and returns the Normalize result,
        /// so the normal depends on vertex order: swapping B and C reverses the cross product's
        /// operands.
        /// </summary>
        public Vector3D GetNormal()
        {
            //calculate normal for this triangle
            Vector3D u = point[1].Sub(point[0]);
            Vector3D v = point[2].Sub(point[0]);

            Vector3D n = Vector3D.Cross(u, v).Normalize();
            return n;
        }

        /// <summary>
        /// Passes the vertices to Plane in A, B, C order, the same order GetNormal uses.
        /// </summary>
        public Plane GetPlane()
        {
            return new Plane(point[0], point[1], point[2]);
        }
    }
}
