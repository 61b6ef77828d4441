/*
 * Gives index-based access to single bobs (colour, shape, position, scale, wait, fading, enabling,
 * centring and animation) and tests collisions between two bobs. A collision check first rejects
 * disabled bobs, then compares axis-aligned boxes built from each bob's position and its shape's
 * size. Last, it compares the per-pixel masks that CreateCollisionData or CreateAllCollisionData
 * must have built into the shapes beforehand. Most setters ignore null slots but expect the index
 * to be below Bobs.Count; only a few check the range.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalviTro
{
    public partial class GameBobSystem
    {
        public void SetBobColor(int WhichBob,
            Color ToColor)
        {
            // Null slots are ignored, but WhichBob must be below Bobs.Count.
            if (Bobs[WhichBob] != null)
            {
                Bobs[WhichBob].BobColor = ToColor;
            }
        }

        public void SetBobShape(int WhichBob, int ToShape)
        {
            if (Bobs[WhichBob] != null)
            {
                Bobs[WhichBob].SetShape(ToShape);
            }
        }

        public void SetBobX(int WhichBob, int ToX)
        {
            if (Bobs[WhichBob] != null)
            {
                Bobs[WhichBob].SetX(ToX);
            }
        }

        public void SetBobXY(int WhichBob, int ToX, int ToY)
        {
            if (Bobs[WhichBob] != null)
            {
                Bobs[WhichBob].SetX(ToX);
                Bobs[WhichBob].SetY(ToY);
            }
        }

        public void SetBobScale(int WhichBob, float ScaleX, float ScaleY)
        {
            if (Bobs[WhichBob] != null)
            {
                Bobs[WhichBob].Scale(ScaleX, ScaleY);
            }
        }

        public void SetBobWait(int WhichBob, double HowLong)
        {
            if (Bobs[WhichBob] != null)
            {
                Bobs[WhichBob].SetWait(HowLong);
            }
        }

        public void SetBobFadeandKill(int WhichBob, double Rate)
        {
            // Out-of-range indexes return quietly here, as in SetBobEnabled and SetBobCentered.
            if (Bobs.Count <= WhichBob) return;
            if (Bobs[WhichBob] != null)
            {
                Bobs[WhichBob].AutoFadeOutAndKill(Rate);
            }
        }

        public void SetBobY(int WhichBob, int ToY)
        {
            if (Bobs[WhichBob] != null)
            {
                Bobs[WhichBob].SetY(ToY);
            }
        }

        public void SetBobEnabled(int WhichBob, bool On)
        {
            if (WhichBob >= Bobs.Count) return;
            if (Bobs[WhichBob] != null)
            {
                Bobs[WhichBob].Enable(On);
            }
        }

        public void SetBobCentered(int WhichBob, bool On)
        {
            if (WhichBob >= Bobs.Count) return;
            if (Bobs[WhichBob] != null)
            {
                Bobs[WhichBob].Center(On);
            }
        }

        public int GetBobX(int WhichBob)
        {
            // A null slot reads as 0, the same as a bob at x 0.
            if (Bobs[WhichBob] == null) return 0;
            else return Bobs[WhichBob].GetX();
        }

        public int GetBobY(int WhichBob)
        {
            if (Bobs[WhichBob] == null) return 0;
            else return Bobs[WhichBob].GetY();
        }

        public int GetBobShapeNumber(int WhichBob)
        {
            // A null slot reads as shape 0, which is also a usable shape number.
            if (Bobs[WhichBob] == null) return 0;
            else return Bobs[WhichBob].GetShape();
        }

        public bool GetBobEnabled(int WhichBob)
        {
            // Out-of-range and null slots both read as disabled.
            if (WhichBob >= Bobs.Count) return false;
            if (Bobs[WhichBob] == null) return false;
            else return Bobs[WhichBob].Enabled();
        }

        private bool IsQuickCollide(int Object1, int Object2)
        {
            // Each box runs from the bob's position to position plus shape size, with z fixed at 0
            // so only x and y matter.
            BoundingBox Bounds1;
            Bounds1.Min = new Vector3(Bobs[Object1].GetX(), Bobs[Object1].GetY(), 0.0f);
            Bounds1.Max = new Vector3(
                Bobs[Object1].GetX() + BobShapes[Bobs[Object1].GetShape()].Width,
                Bobs[Object1].GetY() + BobShapes[Bobs[Object1].GetShape()].Height, 0.0f);

            BoundingBox Bounds2;
            Bounds2.Min = new Vector3(Bobs[Object2].GetX(), Bobs[Object2].GetY(), 0.0f);
            Bounds2.Max = new Vector3(
                Bobs[Object2].GetX() + BobShapes[Bobs[Object2].GetShape()].Width,
                Bobs[Object2].GetY() + BobShapes[Bobs[Object2].GetShape()].Height, 0.0f);

            return Bounds1.Intersects(Bounds2);
        }

        //  Check x,y distance
        //  Check expensive bounding intersect.
        public bool CheckCollision(int Bob1, int Bob2)
        {
            // Both slots must be non-null; the cheap box test runs before the pixel test, so pairs
            // whose boxes do not overlap never reach the masks.
            if (!Bobs[Bob1].Enabled()) return false;
            if (!Bobs[Bob2].Enabled()) return false;

            if (!IsQuickCollide(Bob1, Bob2)) return false;

            if (!CheckRealCollision(Bob1, Bob2)) return false;


            return true;
        }

        //  Creates the collision data for the specific shape.
        public void CreateCollisionData(int WhichShape)
        {
            // The shape needs a texture, whose pixels are read back with GetData.
            Texture2D Texture = BobShapes[WhichShape].CustomShape;

            // With a step of 1 the mask has one entry per pixel, row by row; CheckRealCollision
            // indexes it as row times shape Width plus column, so the shape's Width must equal the
            // texture width.
            int CollisionScale = 1; //step between sampled points
            int Width = Texture.Width / CollisionScale;
            int Height = Texture.Height / CollisionScale;

            BobShapes[WhichShape].CollisionData = new bool[Height * Width];

            //  Set all values to false.
            int UpIndex = 0;
            for (int x = 0; x < Height * Width; x++)
            {
                BobShapes[WhichShape].CollisionData[x] = false;
            }

            Color[] TextureData
                = new Color[
                    Texture.Height * Texture.Width];

            Texture.GetData<Color>(TextureData);

            UpIndex = 0;
            for (int x = 0; x < Texture.Height; x += CollisionScale)
            {
                for (int y = 0; y < Texture.Width; y += CollisionScale)
                {
                    // A pixel counts as solid when its alpha is at least 128 of 255; in a 4 by 3
                    // texture, the pixel in row 1, column 2 lands at index 1 * 4 + 2 = 6.
                    if (TextureData[x * Texture.Width + y].A >= 128)
                    {
                        BobShapes[WhichShape].CollisionData[UpIndex] = true;
                    }
                    ++UpIndex;
                }
                
            }
        }

        //  Create all collision data for all shapes.
        public void CreateAllCollisionData()
        {
            // Only slots holding a texture get a mask; other slots keep whatever CollisionData
            // they had.
            for (int x = 0; x < MaxShapes; x++)
            {
                if (BobShapes[x].CustomShape != null)
                {
                    CreateCollisionData(x);
                }
            }
        }

        //  Checks collisions on a more detailed level
        //  Checks for intersecting rectangles and check the data in those spaces.
        private bool CheckRealCollision(int Object1, int Object2)
        {

            // If either shape has no mask, the box overlap already found by CheckCollision counts
            // as a hit.
            if (BobShapes[Bobs[Object1].GetShape()].CollisionData == null) return true;
            if (BobShapes[Bobs[Object2].GetShape()].CollisionData == null) return true;

            BoundingBox Bounds1;
            Bounds1.Min = new Vector3(Bobs[Object1].GetX(), Bobs[Object1].GetY(), 0.0f);
            Bounds1.Max = new Vector3(
                Bobs[Object1].GetX() + BobShapes[Bobs[Object1].GetShape()].Width,
                Bobs[Object1].GetY() + BobShapes[Bobs[Object1].GetShape()].Height, 0.0f);

            BoundingBox Bounds2;
            Bounds2.Min = new Vector3(Bobs[Object2].GetX(), Bobs[Object2].GetY(), 0.0f);
            Bounds2.Max = new Vector3(
                Bobs[Object2].GetX() + BobShapes[Bobs[Object2].GetShape()].Width,
                Bobs[Object2].GetY() + BobShapes[Bobs[Object2].GetShape()].Height, 0.0f);

            // Overlap rectangle in screen space: for a bob at (10, 10) with a 20 by 20 shape and
            // one at (25, 15) with a 10 by 10 shape, x runs 25 to 29 and y 15 to 24.
            int InterL = (int)Math.Max(Bounds1.Min.X, Bounds2.Min.X);
            int InterR = (int)Math.Min(Bounds1.Max.X, Bounds2.Max.X);
            int InterT = (int)Math.Max(Bounds1.Min.Y, Bounds2.Min.Y);
            int InterB = (int)Math.Min(Bounds1.Max.Y, Bounds2.Max.Y);

            bool BVal1, BVal2;


            int b1X = Bobs[Object1].GetX();
            int b1Y = Bobs[Object1].GetY();
            int b2X = Bobs[Object2].GetX();
            int b2Y = Bobs[Object2].GetY();
            int B1PlusX = BobShapes[Bobs[Object1].GetShape()].Width;
            int B2PlusX = BobShapes[Bobs[Object2].GetShape()].Width;

            // Each screen point becomes a local index in both masks: in the example above, point
            // (26, 20) reads (20 - 10) * 20 + (26 - 10) = 216 in the first and (20 - 15) * 10 +
            // (26 - 25) = 51 in the second; boxes that only share an edge give an empty range and
            // a false result.
            for (int x = InterL; x < InterR; x++)
            {
                for (int y = InterT; y < InterB; y++)
                {
                    BVal1 = BobShapes[Bobs[Object1].GetShape()].CollisionData[(y - b1Y)
                        *(B1PlusX) + (x - b1X)];
                    BVal2 = BobShapes[Bobs[Object2].GetShape()].CollisionData[(y - b2Y)
                        *B2PlusX + (x - b2X)];

                    // The first point that is solid in both masks ends the search with true.
                    if (BVal1)
                        if (BVal2)
                        {
                            return true;
                        }
                }
            }
            return false;
        }

        /// <summary>
        /// Null slots are ignored; AnimationTimer starts at the full Rate, and Start and Stop set
        /// the animation range.
        /// </summary>
        public void AnimateBob(int Which, int Start, int Stop, double Rate, bool Loop)
        {
            if (Bobs[Which] == null) return;

            Bobs[Which].Animating = true;
            Bobs[Which].AnimateLoop = Loop;

            Bobs[Which].AnimationTimer = Bobs[Which].AnimationRate = Rate;
            Bobs[Which].StartAnimation = Start;
            Bobs[Which].EndAnimation = Stop;
        }

        /// <summary>
        /// Same as the five-argument overload with Loop set to true.
        /// </summary>
        public void AnimateBob(int Which, int Start, int Stop, double Rate)
        {
            if (Bobs[Which] == null) return;

            Bobs[Which].Animating = true;
            Bobs[Which].AnimateLoop = true;

            Bobs[Which].AnimationTimer = Bobs[Which].AnimationRate = Rate;
            Bobs[Which].StartAnimation = Start;
            Bobs[Which].EndAnimation = Stop;
        }
    }
}
