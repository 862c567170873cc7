/*
 * Turns SVG groups into reusable physics templates. Each SBObjectDefinition reads its group's
 * image, rect and path children into a sprite name, position, color and a list of Chipmunk shapes
 * attached to a private placeholder body. Callers then copy those shapes onto a real body and
 * space with addAndReturnShapesToBody or its wrappers. SBObjectsDefinitions builds one definition
 * per top-level group and looks them up by group id.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace lanritor
{
	public class SBObjectDefinition
	{
		public string name; //readwrite
		public string spriteName; //readwrite
		public CGRect activeShapeRect; //readwrite
		public List<CPShape> shapes;

		private CPBody _fakeBody = null;
		public CCColor4F color; //readwrite
		public FXSvgPath path; //readwrite
		public FXSvgPath movement; //readwrite
		public Vector2 position; //readwrite
		public Vector2 rotationOffset; //readwrite
		public float bodyMass; //readwrite
		public float bodyInertia; //readwrite

		public SBObjectDefinition(FXSvgGroup group)
		{
			this.name = String.Copy (group.nodeID);
			// A missing "m" means float.MaxValue; a negative one makes both mass and inertia
			// float.MaxValue. Inertia -1 marks it as unset, and it becomes 10 once any path
			// reaches shape creation, whether or not a shape results.
			this.bodyMass    = group.floatAttributeValue("m", float.MaxValue);
			this.bodyInertia = -1;
			if(bodyMass < 0)
			{
				bodyMass = float.MaxValue;
				bodyInertia = float.MaxValue;
			}

			this._fakeBody = new CPBody();
			this.shapes = new List<CPShape>();
			this.position = Vector2.Zero;
			this.activeShapeRect = CGRect.Empty;

			foreach(FXSvgNode node in group.children)
			{
				var img = node as FXSvgImage;
				if(img != null)
				{
					this.position = img.rect.Center;
					this.rotationOffset = new Vector2(img.floatAttributeValue("transform-center-x", 0.0f),
					                                 img.floatAttributeValue("transform-center-y", 0.0f));
					this.spriteName = String.Copy(img.path);
					FXSvgColor c = img.strokeColor;
					this.color = new CCColor4F(c.r, c.g, c.b, c.a);
				}

				var rect = node as FXSvgRect;
				if(rect != null) this.activeShapeRect = rect.rect;

				// Computed per child from the current position, so paths that come before the
				// image in child order are offset from (0,0) plus rotationOffset.
				Vector2 offset = Vector2.Add(position, rotationOffset);
				var path = node as FXSvgPath;
				if(path != null)
				{
					//find movement
					if(path.hasAttribute("type", "movement"))
					{
						// The movement path is stored but produces no shape.
						this.movement = path;
						continue;
					}
					
					if(path.notEnoughPoints) continue;
					
					//find store
					if(path.hasAttribute("store", "1")) this.path = path;
					
					// A path marked store=1 is kept in path and still produces shapes below.
					sbCollisionTypes collType = sbCollisionTypes.SB_DEFAULT_COLLISION;
					switch (path.attributeValue("type"))
					{
					case "wind": //SBWindElement
						collType = sbCollisionTypes.SB_WIND_COLLISION;
						break;
					case "magnet": //SBMagnet
						collType = sbCollisionTypes.SB_MAGNET_COLLISION;
						break;
					case "colorant": //SBColorant
						collType = sbCollisionTypes.SB_COLORANT_COLLISION;
						break;
					case "carrier": //SBFan
						collType = sbCollisionTypes.SB_CARRIER_WIND_COLLISION;
						break;
					case "pull": //SBPulling
						collType = sbCollisionTypes.SB_PULL_COLLISION;
						break;
					case "button": //SBSimpleButton
						collType = sbCollisionTypes.SB_BUTTON_COLLISION;
						break;
					case "no_ground": //no sticky to ground
						collType = sbCollisionTypes.SB_NO_GROUND_COLLISION;
						break;
					case "teleport": //SBTeleport
						collType = sbCollisionTypes.SB_TELEPORT_COLLISION;
						break;
					}
					
					//physics properties
					float friction = path.floatAttributeValue("u", 1.0f);
					// Friction "u" defaults to 1 and elasticity "e" to 0; they are applied only to
					// the segment shapes built below.
					float elasticity = path.floatAttributeValue("e", 0.0f);
					

					// When the helper returns null, the path is built as a chain of thick segments
					// instead.
					CPShape shape = SBChipmunkHelpers.CircleOrPolyShapeFromPath (this._fakeBody, path, offset, this.bodyMass);
					if(bodyInertia < 0)	bodyInertia  = 10;

					if(shape != null)
					{
						shape.collision_type = collType;
						shapes.Add(shape);
					}
					else
					{
						float half = path.strokeWidth * 0.5f;
						var count = path.pointsCount;
						
						// Builds one segment per pair of consecutive points, count − 1 in all, so
						// the chain is open. Each segment is shortened by half the stroke width at
						// both ends and given that half width as radius, so its rounded caps end
						// on the original points; e.g. (0,0)–(100,0) with stroke 10 gives
						// (5,0)–(95,0) with radius 5.
						for (int i = 0; i < count - 1; ++i) 
						{
							int k = i;
							int m = (i + 1) % count;
							Vector2 a = Vector2.Subtract (path.points [k], offset);
							Vector2 b = Vector2.Subtract (path.points [m], offset);
							Vector2 dab   = Vector2.Subtract (b, a);
							float dist = dab.Length ();
							Vector2 n = Vector2.Normalize (dab);
							
							b = Vector2.Add(a, Vector2.Multiply (n, (dist - half)));
							a = Vector2.Add(a, Vector2.Multiply (n, half));
							
							var segment = new CPSegmentShape(this._fakeBody, a, b, half);
							segment.e = elasticity;
							segment.u = friction;
							
							segment.collision_type = collType;
							shapes.Add (segment);
						}
					}
				}
			}
		}
		
		public void addShapesToBody(CPBody body, CPSpace space)
		{
			this.addAndReturnShapesToBody (body, space, Vector2.Zero);
		}
		
		/// <summary>
		/// Copies every template shape onto body and returns the first copy whose collision type
		/// matches, or null if none does. All copies are added to space either way.
		/// </summary>
		public CPShape addShapesToBodyAndReturnOfType(sbCollisionTypes type, CPBody body, CPSpace space, Vector2 offset)
		{            
			CPShape p = null;
			List<CPShape> shapesV = this.addAndReturnShapesToBody(body, space, offset);
		
			foreach(var shape in shapesV)
			{
				if(shape.collision_type == type)
				{
					p = shape;
					break;
				}
			}
			return p;
		}
		
		public CPShape addShapesToBodyAndReturnOfType(sbCollisionTypes type, CPBody body, CPSpace space)
		{
			return this.addShapesToBodyAndReturnOfType(type, body, space, Vector2.Zero);
		}
		
		/// <summary>
		/// Each template shape is copied onto body along with its elasticity, friction and
		/// collision type. Shapes whose Copy returns null are skipped and not returned.
		/// </summary>
		public List<CPShape> addAndReturnShapesToBody(CPBody body, CPSpace space, Vector2 offset)
		{
			List<CPShape> retShapes = new List<CPShape>();
			foreach(var shape in shapes)//CPShape
			{
				var newShape = shape.Copy(body);
				if(newShape == null) continue;

				newShape.e = shape.e;
				newShape.u = shape.u;
				newShape.collision_type = shape.collision_type;
				space.AddShape(newShape);
				retShapes.Add(newShape);
			}
			return retShapes;
		}
		
		/// <summary>
		/// Returns the template shape on the placeholder body, not a shape attached to a live body.
		/// </summary>
		public CPShape shapeWithType(sbCollisionTypes type)
		{
			foreach(var shape in shapes)
			{
				if(shape.collision_type == type) return shape;
			}
			return null;
		}
	}

	public class SBObjectsDefinitions
	{
		Dictionary<string, SBObjectDefinition> _definitions = new Dictionary<string, SBObjectDefinition>();

		public SBObjectsDefinitions(FXSvgDoc doc)
		{
			foreach(FXSvgNode node in doc.children)
			{
				var group = node as FXSvgGroup;
				// Groups with id "elements" are skipped, and a later group with the same id
				// replaces an earlier one.
				if(group == null || (string.Equals(group.nodeID, "elements"))) continue;

				SBObjectDefinition def = new SBObjectDefinition(group);
	
				_definitions[def.name] = def;
			}
		}
		
		/// <summary>
		/// Null when no group had that id.
		/// </summary>
		public SBObjectDefinition forName(string name)
		{
			return _definitions.ContainsKey(name) ? _definitions[name] : null;
		}
	}
}
