/*
 * Draws a ring-shaped progress indicator as a WPF control: a base circle, twelve short tick marks
 * just outside it, a progress arc whose colour runs through GradientStops, and a dot where the arc
 * ends. Changes to size, angles, stroke settings, stops, Resolution or Progress call
 * InvalidateVisual, and OnRender then rebuilds the whole picture, deriving EndAngle from Progress.
 * The arc is made of many short arcs of Resolution degrees each. GetMultiSegmentColorList turns
 * the stops into one colour per short arc by calling GetSingleSegmentColorList for each pair of
 * neighbouring stops, and GetPointOnEllipse gives each short arc's end points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace WindowsPartitionManager.Controls
{
    /// <summary>
    /// Child elements written inside this control in XAML go into GradientStops, so GradientStop
    /// elements can be listed directly as content.
    /// </summary>
    [ContentProperty("GradientStops")]
    public class GradientCircle : Control
    {
        /// <summary>
        /// Degrees in the convention of GetPointOnEllipse: 0 points right and angles grow clockwise
        /// on screen because WPF's y axis points down. The progress arc starts here.
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register("StartAngle", typeof(double), typeof(GradientCircle), new PropertyMetadata(0.0));
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        /// <summary>
        /// OnRender overwrites this from Progress on every pass, so a value set from outside lasts
        /// only until the next render.
        /// </summary>
        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register("EndAngle", typeof(double), typeof(GradientCircle), new PropertyMetadata(0.0));
        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        /// <summary>
        /// Offsets are clamped to 0..1 when colours are built; a null or empty collection makes
        /// OnRender draw nothing.
        /// </summary>
        public static readonly DependencyProperty GradientStopsProperty = DependencyProperty.Register("GradientStops", typeof(GradientStopCollection), typeof(GradientCircle), new PropertyMetadata(null));
        public GradientStopCollection GradientStops
        {
            get { return (GradientStopCollection)GetValue(GradientStopsProperty); }
            set { SetValue(GradientStopsProperty, value); }
        }

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(GradientCircle), new PropertyMetadata(10.0));
        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Degrees covered by each short arc. A new value above 180 is replaced by the previous
        /// one, e.g. setting 200 while it is 5 leaves 5.
        /// </summary>
        public static readonly DependencyProperty ResolutionProperty = DependencyProperty.Register("Resolution", typeof(double), typeof(GradientCircle), new PropertyMetadata(1.0, (s, e) =>
        {
            GradientCircle renderer = s as GradientCircle;
            if(renderer != null && (double)e.NewValue > 180)
            {
                renderer.Resolution = (double)e.OldValue;
            }
        }));
        public double Resolution
        {
            get { return (double)GetValue(ResolutionProperty); }
            set { SetValue(ResolutionProperty, value); }
        }

        public static readonly DependencyProperty StrokeStartLineCapProperty = DependencyProperty.Register("StrokeStartLineCap", typeof(PenLineCap), typeof(GradientCircle), new PropertyMetadata(PenLineCap.Flat));
        public PenLineCap StrokeStartLineCap
        {
            get { return (PenLineCap)GetValue(StrokeStartLineCapProperty); }
            set { SetValue(StrokeStartLineCapProperty, value); }
        }

        public static readonly DependencyProperty StrokeEndLineCapProperty = DependencyProperty.Register("StrokeEndLineCap", typeof(PenLineCap), typeof(GradientCircle), new PropertyMetadata(PenLineCap.Flat));
        public PenLineCap StrokeEndLineCap
        {
            get { return (PenLineCap)GetValue(StrokeEndLineCapProperty); }
            set { SetValue(StrokeEndLineCapProperty, value); }
        }

        /// <summary>
        /// Percent of a full turn measured from the top; changes re-render through
        /// OnPercentageChanged, not through OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(GradientCircle), new PropertyMetadata(0.0, OnPercentageChanged));
        public double Progress
        {
            get
            {
                return (double)GetValue(ProgressProperty);
            }
            set { SetValue(ProgressProperty, value); }
        }

        private static void OnPercentageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GradientCircle source = (GradientCircle)d;
            source.InvalidateVisual();
        }

        public static readonly DependencyProperty BaseStrokeProperty = DependencyProperty.Register("BaseStroke", typeof(Brush), typeof(GradientCircle), new PropertyMetadata(Brushes.LightGray));
        public Brush BaseStroke
        {
            get { return (Brush)GetValue(BaseStrokeProperty); }
            set { SetValue(BaseStrokeProperty, value); }
        }

        public static readonly DependencyProperty LineStrokeProperty = DependencyProperty.Register("LineStroke", typeof(Brush), typeof(GradientCircle), new PropertyMetadata(Brushes.LightGray));
        public Brush LineStroke
        {
            get { return (Brush)GetValue(LineStrokeProperty); }
            set { SetValue(LineStrokeProperty, value); }
        }

        /// <summary>
        /// The default brush is built once at registration and shared by every instance that keeps
        /// the default.
        /// </summary>
        public static readonly DependencyProperty ProgressBrushProperty = DependencyProperty.Register("ProgressBrush", typeof(Brush), typeof(GradientCircle), new PropertyMetadata(CreateDefaultProgressBrush()));
        public Brush ProgressBrush
        {
            get { return (Brush)GetValue(ProgressBrushProperty); }
            set { SetValue(ProgressBrushProperty, value); }
        }

        private static Brush CreateDefaultProgressBrush()
        {
            return new LinearGradientBrush
            {
                GradientStops = { new GradientStop(Colors.Blue, 0.0), new GradientStop(Colors.LightBlue, 1.0) },
                StartPoint = new Point(0.5, 0.0),
                EndPoint = new Point(0.5, 1.0)
            };
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Progress is absent here because its own callback already invalidates.
            if (e.Property == FrameworkElement.WidthProperty || e.Property == FrameworkElement.HeightProperty
                || e.Property == StartAngleProperty
                || e.Property == EndAngleProperty
                || e.Property == StrokeThicknessProperty
                || e.Property == GradientStopsProperty
                || e.Property == ResolutionProperty
                || e.Property == StrokeStartLineCapProperty
                || e.Property == StrokeEndLineCapProperty)
            {
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            //最简形式
            if (GradientStops == null || GradientStops.Count == 0 || StrokeThickness == 0)
            {
                // Returning here skips the base ring too, so the control stays blank until at
                // least one stop exists and the thickness is non-zero.
                return;
            }

            //尺寸畸形
            if (double.IsNaN(ActualWidth) || double.IsNaN(ActualHeight) || ActualWidth == 0 || ActualHeight == 0)
            {
                // ActualWidth and ActualHeight are still zero before the first layout pass.
                return;
            }
            if (ActualWidth < StrokeThickness || ActualHeight < StrokeThickness)
            {
                // Example: 8x40 with thickness 10 becomes thickness 4. Assigning stores the new
                // value on the property, which raises OnPropertyChanged and requests another
                // render.
                StrokeThickness = Math.Min(ActualWidth / 2, ActualHeight / 2);
            }

            // Radius of the stroke's centre line so its outer edge touches the shorter side: a
            // 200x100 control with thickness 10 gives radius 45 and outer edge 50.
            double radius = Math.Min(ActualWidth, ActualHeight) / 2 - StrokeThickness / 2;
            Point center = new Point(ActualWidth / 2, ActualHeight / 2);

            //先画一个底
            Pen pen = new Pen(BaseStroke, StrokeThickness) { StartLineCap = PenLineCap.Round, EndLineCap = PenLineCap.Round };
            // The base ring is always a circle sized by the shorter side, while the progress arcs
            // use semi-axes from both sides; they coincide only when the control is square.
            drawingContext.DrawEllipse(null, pen, center, radius, radius);


            //尺度线的数量
            int ratModelCount = 12;
            //尺度线的长度
            double ratModelLength = 2;
            //尺度线的半径
            double ratModelRadius = radius + ratModelLength / 2 + 8;
            //尺度线的厚度
            double ratModelStrokeThickness = 2;


            // Ticks are centred at radius + 9 and run from radius + 8 to radius + 10; with the
            // default thickness 10 the ring's outer edge is at radius + 5.
            Pen ratModelPen = new Pen(LineStroke, ratModelStrokeThickness) { StartLineCap = PenLineCap.Round, EndLineCap = PenLineCap.Round };
            for (int i = 0; i < ratModelCount; i++)
            {
                // Integer arithmetic is exact because 360 divides by 12, giving 0, 30, ..., 330
                // degrees, with 90 at the bottom.
                var angle = i * 360 / ratModelCount;
                var radian = angle * Math.PI / 180;
                var x = center.X + ratModelRadius * Math.Cos(radian);
                var y = center.Y + ratModelRadius * Math.Sin(radian);
                // Both ends lie on the same radial line, ratModelLength apart, so each tick points
                // at the centre.
                var p1 = new Point(x - ratModelLength / 2 * Math.Cos(radian), y - ratModelLength / 2 * Math.Sin(radian));
                var p2 = new Point(x + ratModelLength / 2 * Math.Cos(radian), y + ratModelLength / 2 * Math.Sin(radian));
                drawingContext.DrawLine(ratModelPen, p1, p2);
            }

            // Progress 0 maps to -90 (top), 25 to 0 (right), 50 to 90 (bottom) and 100 to 270.
            EndAngle = Progress / 100 * 360 - 90;

            //按圆拆分，分成几部分
            int count = (int)Math.Ceiling(Math.Abs((EndAngle - StartAngle) / Resolution));
            // Example: StartAngle -90, Progress 50 and Resolution 1 give count 180. The returned
            // list has exactly count colours, so colors[i] lines up with segment i.
            var colors = GetMultiSegmentColorList(GradientStops, count);
            // The value 1 or 0 is also written as the sweep flag of the arc path; dir is the
            // signed step per segment.
            int isClockWise = EndAngle > StartAngle ? 1 : 0;
            double dir = isClockWise == 1 ? Resolution : -Resolution;
            //每份按线性颜色梯度变幻
            for (int i = 0; i < count; i++)
            {
                //第一个点
                double startAngle = StartAngle + i * dir + (dir > 0 ? -0.5 : +0.5);
                //第二个点
                double endAngle = dir > 0 ? Math.Min(StartAngle + (i + 1) * dir, EndAngle) : Math.Max(StartAngle + (i + 1) * dir, EndAngle);
                //偏移量
                double shift = StrokeThickness / 2;
                // Semi-axes inset by half the stroke on each side; hAxis + shift equals
                // ActualWidth / 2, which moves centre-relative points into control coordinates.
                double hAxis = (ActualWidth - StrokeThickness) / 2;
                double vAxis = (ActualHeight - StrokeThickness) / 2;
                // Each segment starts half a degree back against its direction, so it overlaps the
                // one before. Its end is clamped to EndAngle, so the last segment stops exactly
                // there. With StartAngle -90 and Resolution 1, segment 0 runs from -90.5 to -89.
                Point p1 = GetPointOnEllipse(hAxis, vAxis, startAngle);
                // The path string reads "M start A rx,ry 0,0,sweep end": rotation 0, small-arc
                // flag 0, and sweep taken from isClockWise. Replace swaps a comma decimal
                // separator that ToString produces under some cultures for the dot the path syntax
                // needs.
                Point p2 = GetPointOnEllipse(hAxis, vAxis, endAngle);
                //几何路径
                Geometry geometry = Geometry.Parse("M" + (p1.X + hAxis + shift).ToString().Replace(",", ".") + "," + (p1.Y + vAxis + shift).ToString().Replace(",", ".") + " A" + hAxis.ToString().Replace(",", ".") + "," + vAxis.ToString().Replace(",", ".") + " " + string.Format("0,0,{0} ", isClockWise) + (p2.X + hAxis + shift).ToString().Replace(",", ".") + "," + (p2.Y + vAxis + shift).ToString().Replace(",", "."));
                //笔刷
                Pen pen1 = new Pen(new SolidColorBrush(colors[i]), StrokeThickness) { StartLineCap = PenLineCap.Flat, EndLineCap = PenLineCap.Flat };
                // Only the first and last segments take the configurable caps; inner segments keep
                // Flat caps, which add nothing past their ends.
                if(i == 0)
                {
                    pen1.StartLineCap = StrokeStartLineCap;
                }
                else if(i == count - 1)
                {
                    pen1.EndLineCap = StrokeEndLineCap;
                }
                // Each segment gets one solid colour, so the gradient comes from the run of many
                // short segments.
                drawingContext.DrawGeometry(null, pen1, geometry);
            }

            //最后一段圆弧的末端画一个白点
            double angle1 = Progress / 100 * 360;
            // The same angle as EndAngle, but placed on the circle of radius, not on the ellipse
            // used for the arcs.
            double radian1 = (Math.PI / 180) * (angle1 - 90);
            double x1 = center.X + radius * Math.Cos(radian1);
            double y1 = center.Y + radius * Math.Sin(radian1);
            var halfRadius = StrokeThickness / 2;
            // A diameter equal to the stroke thickness makes the white dot cover the full stroke
            // width at the arc's end.
            drawingContext.DrawEllipse(new SolidColorBrush(Colors.White), null, new Point(x1, y1), halfRadius, halfRadius);
            // TryFindResource returns null when the key is not found, and the inner dot then has
            // neither brush nor pen.
            var rr = TryFindResource("ProductBrush") as SolidColorBrush;
            drawingContext.DrawEllipse(rr, null, new Point(x1, y1), 1, 1);
        }

        /// <summary>
        /// 单段渐变
        /// </summary>
        public static List<Color> GetSingleSegmentColorList(Color startColor, Color endColor, int count, Boolean isIncludingEndColor = false)
        {
            //渐变颜色集合
            List<Color> colors = new List<Color>();

            // Channels are held as doubles so each step can take a fractional share of the
            // difference.
            double aStart = startColor.A;
            double rStart = startColor.R;
            double gStart = startColor.G;
            double bStart = startColor.B;
            //颜色差
            double aChange = endColor.A - aStart;
            double rChange = endColor.R - rStart;
            double gChange = endColor.G - gStart;
            double bChange = endColor.B - bStart;
            //分成i份，创造i种颜色
            for (int i = 0; i < count; i++)
            {
                // The divisor is count, so the last colour stops one step short of endColor, or
                // count - 1 when the end colour is included. Red from 0 to 200 with count 4 gives
                // 0, 50, 100, 150, or 0, 66, 133, 200 when included, because of the int
                // truncation.
                Color color = Color.FromArgb(
                    (byte)(aStart + (int)((double)i / (isIncludingEndColor ? (count - 1) : count) * aChange)), 
                    (byte)(rStart + (int)((double)i / (isIncludingEndColor ? (count - 1) : count) * rChange)),
                    (byte)(gStart + (int)((double)i / (isIncludingEndColor ? (count - 1) : count) * gChange)), 
                    (byte)(bStart + (int)((double)i / (isIncludingEndColor ? (count - 1) : count) * bChange))
                    );
                colors.Add(color);
            }
            return colors;
        }

        /// <summary>
        /// 多段渐变
        /// </summary>
        /// <param name="gradientStopCollection"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public static List<Color> GetMultiSegmentColorList(GradientStopCollection gradientStopCollection, int totalCount)
        {
            //渐变弧度长度起始点
            List<int> trans = new List<int>();
            //颜色梯度起始颜色（包括起始点颜色）
            List<Color> tempColors = new List<Color>();
            //方便排序，先实例化出来
            foreach (var item in gradientStopCollection.OrderBy(a => a.Offset))
            {
                tempColors.Add(item.Color);
                var percentage = Math.Max(0, item.Offset);
                percentage = Math.Min(1, percentage);
                // Each stop marks a segment index. Example: stops Red at 0.2 and Blue at 0.6 with
                // totalCount 10 give indices 2 and 6.
                trans.Add((int)(totalCount * percentage));
            }

            //起始点颜色没有定义，则值与第一个相等
            if (trans.First() != 0)
            {
                // Pads the start so colours cover index 0. In the example, trans becomes 0, 2, 6
                // with colours Red, Red, Blue.
                trans.Insert(0, 0);
                tempColors.Insert(0, tempColors.First());
            }

            //结束点颜色没有定义，则值与最后一个相等
            if (trans.Last() != totalCount)
            {
                // Pads the end the same way: trans 0, 2, 6, 10 with colours Red, Red, Blue, Blue.
                trans.Add(totalCount);
                tempColors.Add(tempColors.Last());
            }

            List<Color> colors = new List<Color>();
            //按渐变颜色梯度分N份，创造N种颜色
            for (int i = 0; i < trans.Count - 1; i++)
            {
                // Sorting and clamping keep trans non-decreasing, so each count is zero or more
                // and the counts sum to totalCount. Stops with equal offsets simply add no
                // colours.
                int count = trans[i + 1] - trans[i];
                // Only the last pair includes its end colour, so the final segment finishes on the
                // last stop's colour. The example yields 2 Red, 4 from Red toward Blue, then 4
                // Blue.
                List<Color> colors1 = GetSingleSegmentColorList(tempColors[i], tempColors[i + 1], count, i == trans.Count - 2);
                colors.AddRange(colors1);
            }
            return colors;
        }

        /// <summary>
        /// 角度转换成弧度
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static double GetRadian(double angle)
        {
            // 180 degrees gives π and 90 gives π/2.
            return (angle / 180) * Math.PI;
        }

        /// <summary>
        /// 获得椭圆边上某角度的点
        /// </summary>
        /// <param name="majorAxis">长轴</param>
        /// <param name="minorAxis">短轴</param>
        /// <param name="angle">角度</param>
        /// <returns></returns>
        public static Point GetPointOnEllipse(double majorAxis, double minorAxis, double angle)
        {
            Point pt = new Point();

            // Tan is undefined at 90 and 270. C# % keeps the dividend's sign, yet multiples of 360
            // still leave 0, so angles such as 450 or -270 match too.
            if ((90 - angle) % 360 == 0)//坐标轴与椭圆有交点
            {
                pt.X = 0;
                // Positive y points down in WPF, so 90 degrees is the bottom of the ellipse.
                pt.Y = minorAxis;
            }
            else if ((270 - angle) % 360 == 0)
            {
                pt.X = 0;
                pt.Y = -minorAxis;
            }
            else
            {
                double radian = GetRadian(angle);
                // Where the ray at angle meets the ellipse: the first argument is used as the
                // horizontal semi-axis and the second as the vertical one. With both at 100 and
                // angle 45, x is 10000 / sqrt(20000), about 70.7.
                pt.X = majorAxis * minorAxis / Math.Sqrt(Math.Pow(minorAxis, 2) + Math.Pow(majorAxis * Math.Tan(radian), 2));
                // The square root is always positive, so the cosine's sign puts the point on the
                // left half when needed.
                pt.X = pt.X * (Math.Cos(radian) > 0 ? 1 : -1);
                // Y follows from the ray's slope, so it gets the correct sign in every quadrant.
                pt.Y = pt.X * Math.Tan(radian);
            }

            return pt;
        }
    }
}
