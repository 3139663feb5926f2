/*
 * A view animation that turns a view about the vertical axis through a Camera, rotating around a
 * given centre point. Angles of exactly 90, 180 or 270 are drawn as 0.
 */
using Android.Graphics;
using Android.Views.Animations;

namespace com.jalletix.prog
{
    public class Flip3dAnimation : Android.Views.Animations.Animation
    {
        float mFromDegrees;
        float mToDegrees;
        float mCenterX;
        float mCenterY;
        /// <summary>
        /// Created in Initialize, so the animation must be initialised before it runs.
        /// </summary>
        private Camera mCamera;

        public Flip3dAnimation(float fromDegrees, float toDegrees, float centerX, float centerY)
        {
            mFromDegrees = fromDegrees;
            mToDegrees = toDegrees;
            mCenterX = centerX;
            mCenterY = centerY;
        }

        public override void Initialize(int width, int height, int parentWidth, int parentHeight)
        {
            base.Initialize(width, height, parentWidth, parentHeight);
            mCamera = new Camera();
        }

        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            float fromDegrees = mFromDegrees;
            // This interpolates linearly. For example, from 0 to 180 at time 0.5 gives 90.
            float degrees = fromDegrees + ((mToDegrees - fromDegrees) * interpolatedTime);

            float centerX = mCenterX;
            float centerY = mCenterY;
            Camera camera = mCamera;

            Matrix matrix = t.Matrix;

            // Save and Restore undo the rotation, so each frame starts from an unrotated camera.
            camera.Save();

            // Exact right angles snap to flat. A 0 to 180 flip therefore ends with degrees 180,
            // which is drawn at 0, and the view finishes unmirrored.
            if (degrees == 180.0f || degrees == 90.0f || degrees == 270)
                degrees = 0.0f;

            camera.RotateY(degrees);

            camera.GetMatrix(matrix);
            camera.Restore();

            // This moves the centre to the origin before the rotation and back afterwards. With
            // centre (100, 50), the point (100, 50) stays in place.
            matrix.PreTranslate(-centerX, -centerY);
            matrix.PostTranslate(centerX, centerY);
        }
    }
}
