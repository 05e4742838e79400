/*
 * Simulates a net of points laid on a regular integer grid: it moves the points with a
 * spring-and-gravity step, lets the ball push into them and draws them as lines. The constructor
 * fills three arrays of the same size. cloth1 holds the current positions, cloth2 receives the
 * next step, and original keeps the rest positions used to pin the border. Update reads only
 * cloth1 while it writes cloth2, then copies cloth2 back, so CollideBall and Render see the new
 * shape only after a full Update. CollideBall changes both one cloth point and the shared
 * Ball.Instance, and Type picks the axis the ball is tested and pushed along.
 */
using System;

using Cricket.Utility.Maths;
using Utility.Input;
using Tao.OpenGl;


namespace Cricket.Main.GameObject
{
    /// <summary>
    /// Cloth to deflect the ball.
    /// </summary>
    public class Cloth
    {
        #region Attributes

        /// <summary>
        /// Orientation of this cloth!
        /// </summary>
        public Orientation Type;
        /// <summary>
        /// Gravity vector
        /// </summary>
        public Vector3D Gravity = new Vector3D(0, 0, -9.82f * (1.0f / 100.0f));
        /// <summary>
        /// Normal Length Between cloth Points
        /// </summary>
        public float NormalLength = 0;
        /// <summary>
        /// Number of points on x axis of cloth.
        /// </summary>
        private int xCount = 0;
        /// <summary>
        /// Number of points on y axis of cloth.
        /// </summary>
        private int yCount = 0;
        /// <summary>
        /// Number of points on z axis of cloth.
        /// </summary>
        private int zCount = 0;
        /// <summary>
        /// original cloth! One for every point in space
        /// </summary>
        private Vector3D[, ,] original;
        /// <summary>
        /// cloths!
        /// </summary>
        private Vector3D[, ,] cloth1, cloth2;
        /// <summary>
        /// p1
        /// </summary>
        private Vector3D p1 = new Vector3D();
        /// <summary>
        /// p2
        /// </summary>
        private Vector3D p2 = new Vector3D();


        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the Cloth class.
        /// </summary>
        public Cloth(int x1, int y1, int z1, int x2, int y2, int z2, int steps, float length, Orientation type)
        {
            this.Type = type;

            NormalLength = length;
            xCount = 0;
            yCount = 0;
            zCount = 0;

            // Counts the grid size along each axis by stepping from the lower bound to the upper
            // bound, inclusive. For x1 = 0, x2 = 100 and steps = 25, the values 0, 25, 50, 75 and
            // 100 give xCount = 5. y is counted only on the first x pass and z only on the first y
            // pass, so each count is taken once. steps must be positive for these loops to end,
            // and an upper bound below the lower bound gives a count of 0 and empty arrays.
            for (int i = x1; i <= x2; i += steps)
            {
                xCount++;
                if (i == x1)
                {
                    for (int j = y1; j <= y2; j += steps)
                    {
                        yCount++;
                        if (j == y1)
                        {
                            for (int k = z1; k <= z2; k += steps)
                            {
                                zCount++;
                            }
                        }
                    }
                }
            }

            // All three arrays have the same dimensions, which Update and Render rely on when they
            // index them with the same loop bounds.
            cloth1 = new Vector3D[xCount, yCount, zCount];
            cloth2 = new Vector3D[xCount, yCount, zCount];
            original = new Vector3D[xCount, yCount, zCount];

            // Each array gets its own Vector3D per point, so moving a point in cloth1 leaves its
            // rest position in original as it was. Coordinates are rebuilt as lower bound plus
            // steps times index, matching the counting above.
            for (int i = 0; i < xCount; i++)
            {
                int _x = x1 + (steps * i);
                for (int j = 0; j < yCount; j++)
                {
                    int _y = y1 + (steps * j);
                    for (int k = 0; k < zCount; k++)
                    {
                        int _z = z1 + (steps * k);
                        cloth1[i, j, k] = new Vector3D(_x, _y, _z);
                        cloth2[i, j, k] = new Vector3D(_x, _y, _z);
                        original[i, j, k] = new Vector3D(_x, _y, _z);
                    }
                }
            }
                
        }

        #endregion

        #region Methods

        /// <summary>
        /// Make Axis vector.
        /// </summary>
        private Vector3D MakeAxis(Vector3D normal, int axis)
        {
            // Keeps only one component of the vector: axis 0 keeps X, 1 keeps Y and any other
            // value keeps Z. CollideBall uses it to dent a point along the one axis the cloth
            // faces.
            if (axis == 0)
            {
                return new Vector3D(normal.X, 0, 0);
            }
            else if (axis == 1)
            {
                return new Vector3D(0, normal.Y, 0);
            }
            else
            {
                return new Vector3D(0, 0, normal.Z);
            }
        }

        /// <summary>
        /// Project Point.
        /// </summary>
        private void Project(float x, float y, float z, float cx, float cy, float cz, Vector3D p)
        {
            // Writes x, y and z into p as they are; Render passes its shared p1 and p2 here, so it
            // allocates no new vectors per line.
            p.X = x;
            p.Y = y;
            p.Z = z;
        }

        /******************************************/
        /****************** Collide Ball **********/
        public void CollideBall(float ms)
        {
            // Linear search over every point for the one nearest the ball's position. The indexes
            // stay -1 only when the grid has no points, which the check below catches.
            int ix = -1, iy = -1, iz = -1;
            float dis = float.MaxValue;


            for (int x = 0; x < xCount; x++)
            {
                for (int y = 0; y < yCount; y++)
                {
                    for (int z = 0; z < zCount; z++)
                    {
                        float cur_dis = Ball.Instance.Position.Sub(cloth1[x, y, z]).Length();
                        if (cur_dis < dis)
                        {
                            dis = cur_dis;
                            ix = x;
                            iy = y;
                            iz = z;
                        }
                    }
                }
            }

            if (ix != -1)
            {
                switch (Type)
                {
                    case Orientation.Back:

                        // The Back cloth faces along Y, so a hit needs the ball to be at a lower Y
                        // than the nearest point. The point is dented by twice the Y velocity, and
                        // a bounce is applied, only when the ball is moving toward -Y; otherwise
                        // the ball is just moved out.
                        if (Ball.Instance.Position.Y < cloth1[ix, iy, iz].Y)
                        {
                            bool move = false;
                            if (Ball.Instance.Velocity.Y < 0)
                            {
                                cloth1[ix, iy, iz] = cloth1[ix, iy, iz].Add(MakeAxis(Ball.Instance.Velocity.Multiply(2.0f), 1));
                                move = true;
                            }
                            // Steps the ball one unit at a time in +Y until it is strictly past
                            // the point, so the ball does not stay at or behind the cloth.
                            while (Ball.Instance.Position.Y <= cloth1[ix, iy, iz].Y)
                            {
                                Ball.Instance.Position.Y += 1;
                            }

                            if (move)
                            {
                                // The bounce keeps 5% of the old velocity and adds a quarter of a
                                // normal that points +Y with a Z against the current Z direction.
                                // For velocity (0, -4, 2) this gives (0, -0.2, 0.1) + (0, 0.25,
                                // -0.25) = (0, 0.05, -0.15). Math.Sign gives 0 when Z is 0, which
                                // leaves Z out of the normal.
                                Vector3D normal = new Vector3D(0, 1f, -Math.Sign(Ball.Instance.Velocity.Z));
                                Ball.Instance.Velocity = Ball.Instance.Velocity.Multiply(0.05f).Add(normal.Multiply(0.25f));
                                Ball.Instance.State = Ball.BallState.Thrown;
                            }
                        }
                        break;

                    case Orientation.Left:

                        // Same as Back but along X: a ball at a lower X than the point that is
                        // moving toward -X is dented in, stepped toward +X and bounced with a +X
                        // normal.
                        if (Ball.Instance.Position.X < cloth1[ix, iy, iz].X)
                        {
                            bool move = false;
                            if (Ball.Instance.Velocity.X < 0)
                            {
                                cloth1[ix, iy, iz] = cloth1[ix, iy, iz].Add(MakeAxis(Ball.Instance.Velocity.Multiply(2.0f), 0));
                                move = true;
                            }
                            while (Ball.Instance.Position.X <= cloth1[ix, iy, iz].X)
                            {
                                Ball.Instance.Position.X += 1;
                            }

                            if (move)
                            {
                                Vector3D normal = new Vector3D(1f, 0, -Math.Sign(Ball.Instance.Velocity.Z));
                                Ball.Instance.Velocity = Ball.Instance.Velocity.Multiply(0.05f).Add(normal.Multiply(0.25f));
                                Ball.Instance.State = Ball.BallState.Thrown;
                            }
                        }
                        break;

                    case Orientation.Right:

                        // Mirror of Left: a hit needs the ball at a greater X than the point; the
                        // ball is stepped toward -X and bounced with a -X normal.
                        if (Ball.Instance.Position.X > cloth1[ix, iy, iz].X)
                        {
                            bool move = false;
                            if (Ball.Instance.Velocity.X > 0)
                            {
                                cloth1[ix, iy, iz] = cloth1[ix, iy, iz].Add(MakeAxis(Ball.Instance.Velocity.Multiply(2.0f), 0));
                                move = true;
                            }
                            while (Ball.Instance.Position.X >= cloth1[ix, iy, iz].X)
                            {
                                Ball.Instance.Position.X -= 1;
                            }

                            if (move)
                            {
                                Vector3D normal = new Vector3D(-1f, 0, -Math.Sign(Ball.Instance.Velocity.Z));
                                Ball.Instance.Velocity = Ball.Instance.Velocity.Multiply(0.05f).Add(normal.Multiply(0.25f));
                                Ball.Instance.State = Ball.BallState.Thrown;
                            }
                        }

                        break;

                    // Top, and any other value, gets no collision response.
                    default:

                        break;
                }
            }
        }
        /**************************************/
        /***************  Render Cloth ********/
        public void Render(global::Utility.Graphics.Camera2D c)
        {
            // Draws the grid as GL_LINES with depth testing on and a line width of 2, and both are
            // restored at the end. Top uses a fainter alpha of 0.05, against 0.125 for the other
            // sides.
            Gl.glEnable(Gl.GL_DEPTH_TEST);
            Gl.glLineWidth(2.0f);
            if (Type == Orientation.Top)
            {
                Gl.glColor4f(1.0f, 1.0f, 1.0f, 0.05f);
            }
            else
            {
                Gl.glColor4f(1.0f, 1.0f, 1.0f, 0.125f);
            }
            Gl.glBegin(Gl.GL_LINES);
            // For each point, draws a segment to each neighbour that differs by exactly one index
            // along one axis. The orientation tests drop the axis the cloth faces (X for Left and
            // Right, Y for Back, Z for Top), so only in-plane lines are drawn. Each segment is
            // emitted twice, once from each end.
            for (int i = 0; i < xCount; i++)
            {
                for (int j = 0; j < yCount; j++)
                {
                    for (int k = 0; k < zCount; k++)
                    {
                        float p1_x = cloth1[i, j, k].X;
                        float p1_y = cloth1[i, j, k].Y;
                        float p1_z = cloth1[i, j, k].Z;
                        Project(p1_x, p1_y, p1_z, c.Offset.X + global::Utility.Graphics.OpenGL.Width / 2, c.Offset.Y + global::Utility.Graphics.OpenGL.Height / 2, 200, p1);

                        for (int xx = -1; xx <= 1; xx++)
                        {
                            if (i + xx >= 0 && i + xx < xCount)
                            {
                                if (Type != Orientation.Left && Type != Orientation.Right || xx == 0)
                                {
                                    for (int yy = -1; yy <= 1; yy++)
                                    {
                                        if (j + yy >= 0 && j + yy < yCount)
                                        {
                                            if (Type != Orientation.Back || yy == 0)
                                            {
                                                for (int zz = -1; zz <= 1; zz++)
                                                {
                                                    if (k + zz >= 0 && k + zz < zCount)
                                                    {
                                                        if (Type != Orientation.Top || zz == 0)
                                                        {
                                                            if (xx != 0 && yy == 0 && zz == 0 ||
                                                                yy != 0 && xx == 0 && zz == 0 ||
                                                                zz != 0 && xx == 0 && yy == 0)
                                                            {
                                                                float p2_x = cloth1[i + xx, j + yy, k + zz].X;
                                                                float p2_y = cloth1[i + xx, j + yy, k + zz].Y;
                                                                float p2_z = cloth1[i + xx, j + yy, k + zz].Z;
                                                                Project(p2_x, p2_y, p2_z, c.Offset.X + global::Utility.Graphics.OpenGL.Width / 2, c.Offset.Y + global::Utility.Graphics.OpenGL.Height / 2, 200, p2);

                                                                // GL_LINES pairs consecutive vertices, so p1 and p2
                                                                // must be emitted together.
                                                                Gl.glVertex3f(p1.X, p1.Y, p1.Z);
                                                                Gl.glVertex3f(p2.X, p2.Y, p2.Z);
                                                            }//if
                                                        }//if
                                                    }//if
                                                }//for
                                            }//if
                                        }//if
                                    }//for
                                }//if
                            }//if
                        }//for
                    }//for
                }//for
            }//for

            Gl.glEnd();
            Gl.glDisable(Gl.GL_DEPTH_TEST);
            Gl.glLineWidth(1f);
        }
        /**************************************/
        /***************  Update Cloth ********/
        public void Update(float ms)
        {
            /******** Update all points ********/
            for (int x = 0; x < xCount; x++)
            {
                for (int y = 0; y < yCount; y++)
                {
                    for (int z = 0; z < zCount; z++)
                    {
                        // Sums a spring term from each of up to 26 surrounding points, diagonals
                        // included, all measured against the same NormalLength. The relative
                        // stretch is (distance - NormalLength) / NormalLength, and half of it
                        // along the unit direction to the neighbour is added. With NormalLength
                        // 10, a neighbour 12 away gives a difference of 0.2 and a pull of 0.1
                        // toward it, while one 8 away pushes 0.1 away.
                        Vector3D force = new Vector3D(0, 0, 0);
                        int counter = 0;
                        for (int xx = -1; xx <= 1; xx++)
                        {
                            if (x + xx >= 0 && x + xx < xCount)
                            {
                                for (int yy = -1; yy <= 1; yy++)
                                {
                                    if (y + yy >= 0 && y + yy < yCount)
                                    {
                                        for (int zz = -1; zz <= 1; zz++)
                                        {
                                            if (z + zz >= 0 && z + zz < zCount)
                                            {
                                                if (xx != 0 || yy != 0 || zz != 0)
                                                {
                                                    // Vector between points!
                                                    Vector3D v = (cloth1[x + xx, y + yy, z + zz].Sub(cloth1[x, y, z]));
                                                    float v_length = v.Length();
                                                    float normal_length = this.NormalLength;

                                                    float difference = (v_length - normal_length) / normal_length;

                                                    v = v.Multiply(1.0f / v_length);
                                                    Vector3D r = v.Multiply(difference);
                                                    r = r.Multiply(0.5f);
                                                    force = force.Add(r);

                                                    counter++;
                                                }//if
                                            }//if
                                        }//for
                                    }//if
                                }//for
                            }//if
                        }//for

                        // Add Gravity!
                        force = force.Add(Gravity);
                        // The summed spring force plus gravity is added straight onto the
                        // position. The result goes into cloth2, so every point in this pass reads
                        // only the previous positions in cloth1.
                        cloth2[x, y, z] = cloth1[x, y, z].Add(force);

                        /******** Set External Parameters ********/
                        switch (Type)
                        {
                            // Border points are reset to their rest positions on every step, which
                            // pins the cloth's edges. Back pins its X and Z edges, Top its X and Y
                            // edges, and Left and Right their Y and Z edges.
                            case Orientation.Back: // Back
                                if (x == 0 || z == 0 || x == (xCount - 1) || z == zCount - 1)
                                {
                                    cloth2[x, y, z] = original[x, y, z].Copy();
                                }
                                break;

                            case Orientation.Top: // Top
                                if (x == 0 || y == 0 || x == (xCount - 1) || y == (yCount - 1))
                                {
                                    cloth2[x, y, z] = original[x, y, z].Copy();
                                }
                                break;

                            case Orientation.Left:
                            case Orientation.Right: // Left & Right
                                if (z == 0 || y == 0 || z == (zCount - 1) || y == (yCount - 1))
                                {
                                    cloth2[x, y, z] = original[x, y, z].Copy();
                                }
                                break;
                        }


                        // Keeps each point at or above Z = 0.
                        if (cloth2[x, y, z].Z < 0)
                        {
                            cloth2[x, y, z].Z = 0;
                        }
                    }//for
                }//for
            }//for

            // Update Buffer!
            for (int i = 0; i < xCount; i++)
            {
                for (int j = 0; j < yCount; j++)
                {
                    for (int k = 0; k < zCount; k++)
                    {
                        // New positions are copied back only after the whole grid has been
                        // computed, so no point in a pass sees a neighbour's updated position.
                        cloth1[i, j, k] = cloth2[i, j, k].Copy();
                    }
                }
            }

        }
        /**************************************/
        #endregion

        public enum Orientation
        {
            Left,
            Right,
            Back,
            Top,
        }

    }//class
}//namespace
