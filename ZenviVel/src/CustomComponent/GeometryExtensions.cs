/*
 * Replays any WPF Geometry into a StreamGeometryContext: DrawGeometry turns it into a PathGeometry
 * and passes each figure to DrawFigure, which opens a figure and then issues one context call per
 * segment.
 */
using System.Windows;
using System.Windows.Media;

namespace ZenviVel.CustomComponent
{
	public static class GeometryExtensions
	{
		public static void DrawGeometry(this StreamGeometryContext ctx, Geometry geo) {
			// A PathGeometry is used as is; any other geometry is converted first, so ellipses,
			// rectangles and groups also become figures.
			var pg = geo as PathGeometry ?? PathGeometry.CreateFromGeometry(geo);
			foreach (var fig in pg.Figures) DrawFigure(ctx, fig);
		}

		public static void DrawFigure(this StreamGeometryContext ctx, PathFigure figure) {
			ctx.BeginFigure(figure.StartPoint, figure.IsFilled, figure.IsClosed);
			foreach (var seg in figure.Segments) {
				// Each segment type maps to the context call taking the same points and flags; a
				// segment of any other type adds nothing to the figure.
				if (seg is LineSegment l)
					ctx.LineTo(l.Point, l.IsStroked, l.IsSmoothJoin);
				else if (seg is BezierSegment b)
					ctx.BezierTo(b.Point1, b.Point2, b.Point3, b.IsStroked, b.IsSmoothJoin);
				else if (seg is QuadraticBezierSegment q)
					ctx.QuadraticBezierTo(q.Point1, q.Point2, q.IsStroked, q.IsSmoothJoin);
				else if (seg is PolyLineSegment pl)
					ctx.PolyLineTo(pl.Points, pl.IsStroked, pl.IsSmoothJoin);
				else if (seg is PolyBezierSegment pb)
					ctx.PolyBezierTo(pb.Points, pb.IsStroked, pb.IsSmoothJoin);
				else if (seg is PolyQuadraticBezierSegment pq)
					ctx.PolyQuadraticBezierTo(pq.Points, pq.IsStroked, pq.IsSmoothJoin);
				else if (seg is ArcSegment ar)
					ctx.ArcTo(ar.Point, ar.Size, ar.RotationAngle, ar.IsLargeArc, ar.SweepDirection, ar.IsStroked, ar.IsSmoothJoin);
			}
		}
	}
}
