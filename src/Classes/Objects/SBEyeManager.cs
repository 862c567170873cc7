/*
 * Supplies eye objects with shared look targets and blink delays, indexed by tag. objectsLoaded
 * must run first: it sizes the view-point list to the largest eye tag plus one and collects tube
 * and volume positions as fallback targets. Each step, unless a priority point is set, targets
 * follow randomly picked moving fluid particles. When there are no particles, targets jump between
 * the fallback positions.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace lanritor
{
	public class SBEyeManager
	{
		const int EYE_TAGS_COUNT = 6;
		/// <summary>
		/// One blink delay per flick tag, so flickTag must be within 0..5.
		/// </summary>
		float[] _flickTimes = new float[EYE_TAGS_COUNT];
		
		List<Vector2> _possibleViewPoints = new List<Vector2>();
		List<Vector2> _currentViewPoints = new List<Vector2>();
		List<int> _currentParticlesIndexes = new List<int>();
		
		int _steps;
		
		public bool hasPriorityViewPoint;

		public void objectsLoaded(List<SBSceneObject> objects)
		{
			int maxTag = 0;
			foreach (SBSceneObject o in objects)
			{
				SBEye e = o as SBEye;
				if (e != null)
				{
					if (e.tag > maxTag)
						maxTag = e.tag;
				}
				
				SBTube t = o as SBTube;
				SBVolume v = o as SBVolume;
				if (t != null || v != null)
					_possibleViewPoints.Add(o.pos);
			}
			
			Vector2 center = new Vector2(240, 160);
			for (int q = 0; q < maxTag+1; q++)
			{
				_currentViewPoints.Add(center);
				_currentParticlesIndexes.Add(0);
			}
		}
		
		public void step(float dt, Fluid fluid)
		{
			for (int q = 0; q < EYE_TAGS_COUNT; q++)
				_flickTimes[q] = 3 + CCMath.ccRandomMinus1_1() * 1.5f;
		
			if (!hasPriorityViewPoint)
			{
				bool findNew = false;
				_steps++;
				// New targets are chosen only on every 60th step. In between, each tag keeps
				// following its chosen particle's position.
				if (_steps % 60 == 0)
					findNew = true;
					
				FGParticle[] particles = fluid.particles;
				
				int pcount = fluid.particlesCount;
				
				if (pcount > 0)
				{
					for (int q = 0; q < _currentViewPoints.Count; q++)
					{
						if (findNew)
						{
							int tries = 0;
							int index = 0;
							// Up to 5 random picks, stopping at the first particle with speed at
							// least 5. Otherwise the last pick is kept.
							do
							{
								tries++;
								index = CCMath.rand() % pcount;
							}
							while (tries < 5 && particles[index].velocity.Length() < 5);
							_currentParticlesIndexes[q] = index;
						}
						
						_currentViewPoints[q] = particles[_currentParticlesIndexes[q]].pos;
					}
				}
				else
				{
					if (findNew && _possibleViewPoints.Count > 0)
					{
						for (int q = 0; q < _currentViewPoints.Count; q++)
						{
							_currentViewPoints[q] = _possibleViewPoints[CCMath.rand() % _possibleViewPoints.Count];
						}
					}
				}
			}
		}
		
		public void setPriorityViewPoint(Vector2 viewPoint)
		{
			// (0,0) clears the priority. Any other point becomes every tag's target and freezes
			// automatic retargeting. Both cases restart the 60-step count.
			if (viewPoint.X == 0 && viewPoint.Y == 0)
			{
				hasPriorityViewPoint = false;
				_steps = 0;
			}
			else
			{
				hasPriorityViewPoint = true;
				_steps = 0;
				for (int q = 0; q < _currentViewPoints.Count; q++)
					_currentViewPoints[q] = viewPoint;
			}
		}
		
		public float getNextFlickTimeForTag(int tag)
		{
			return _flickTimes[tag];
		}
		
		public Vector2 getViewPointForTag(int tag)
		{
			return _currentViewPoints[tag];
		}
	}
}
