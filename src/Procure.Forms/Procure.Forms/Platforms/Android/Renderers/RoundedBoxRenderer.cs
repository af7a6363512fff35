/*
 * Draws RoundedBoxView on Android by hand. The drawing rectangle is inset by the stroke thickness,
 * filled with the view's color as a rounded rectangle and outlined in the stroke color. It is
 * optionally split by a horizontal line and finally given a vertical line along the left edge in
 * the edge color. All passes reuse one Paint, whose color, width and style are reset before each
 * pass.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Procure.RoundedBoxView), typeof(Procure.Droid.RoundedBoxViewRenderer))]

namespace Procure.Droid
{
    public class RoundedBoxViewRenderer : BoxRenderer
    {
        public RoundedBoxViewRenderer(Context context) : base(context)
        {
            // Without this the view may never reach Draw, since Android skips drawing for views
            // flagged as not drawing.
            this.SetWillNotDraw(false);
        }

        public override void Draw(Canvas canvas)
        {
            var roundBox = (RoundedBoxView)this.Element;
            var rect = new Rect();
            GetDrawingRect(rect);
            // Insetting keeps the stroke inside the bounds; e.g. a 100x40 area with thickness 2
            // becomes 96x36.
            rect.Inset((int)roundBox.StrokeThickness, (int)roundBox.StrokeThickness);
            var paint = new Android.Graphics.Paint { Color = roundBox.Color.ToAndroid(), AntiAlias = true };
            canvas.DrawRoundRect(new Android.Graphics.RectF(rect),
                                 (float)roundBox.CornerRadius,
                                 (float)roundBox.CornerRadius,
                                 paint);


            paint.Color = roundBox.Stroke.ToAndroid();
            paint.StrokeWidth = (float)roundBox.StrokeThickness;
            paint.SetStyle(Android.Graphics.Paint.Style.Stroke);
            canvas.DrawRoundRect(new Android.Graphics.RectF(rect),
                                 (float)roundBox.CornerRadius,
                                 (float)roundBox.CornerRadius,
                                 paint);
            if (roundBox.HasSaperator) {
                paint.Color = roundBox.Stroke.ToAndroid();
                paint.StrokeWidth = (float)roundBox.StrokeThickness;
                paint.SetStyle(Android.Graphics.Paint.Style.Stroke);
                float x1 = 0;
                // The separator sits at mid-height; with that 96x36 rectangle and thickness 2 it
                // runs at y = 19 from x = 0 to 98.
                float y1 = (rect.Height() + (float)roundBox.StrokeThickness) / 2;
                float x2 = rect.Width() + (float)roundBox.StrokeThickness;
                float y2 = y1;
                canvas.DrawLine(x1, y1, x2, y2, paint);
            }


            paint.Color = roundBox.EdgeColor.ToAndroid();
            paint.StrokeWidth = (float)roundBox.EdgeThickness;
            paint.SetStyle(Android.Graphics.Paint.Style.Stroke);
            canvas.DrawLine((float)roundBox.StrokeThickness, (float)roundBox.StrokeThickness, (float)roundBox.StrokeThickness, rect.Height() + (float)roundBox.StrokeThickness, paint);
        }
    }
}
