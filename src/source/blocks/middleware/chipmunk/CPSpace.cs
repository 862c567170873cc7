using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace lanritor
{
	// Shapes are never removed: a level load makes a new space. Adding a shape gives it its world geometry.
	public class CPSpace
	{
		public Vector2 gravity;
		public List<CPShape> shapes = new List<CPShape>();

		public CPShape AddShape(CPShape shape)
		{
			shape.cacheBB(shape.body.p, shape.body.rot);
			shapes.Add(shape);
			return shape;
		}
	}
}
