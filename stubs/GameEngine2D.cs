// Stand-in for the PSM SDK (Sce.PlayStation.HighLevel.GameEngine2D): a node tree that keeps its state, the Scheduler and
// a Director that runs scenes (ReplaceScene applied at the next Update; fixed 1/60 s clock); drawing does nothing.
// Not Sony's code.
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Sce.PlayStation.HighLevel.GameEngine2D
{
	public class Node
	{
		public Vector2 Position { get; set; }
		public Vector2 Scale { get; set; } = new Vector2(1f);
		public float Angle { get; set; }
		public bool Visible { get; set; } = true;
		public int Order { get; private set; }
		public List<Node> Children { get; } = new List<Node>();

		public void AddChild(Node child)
		{
			AddChild(child, 0);
		}

		// Children stay sorted by order; equal orders keep the order they were added in.
		public void AddChild(Node child, int order)
		{
			child.Order = order;
			int i = Children.Count;
			while (i > 0 && Children[i - 1].Order > order)
				i--;
			Children.Insert(i, child);
		}

		public void RemoveChild(Node child, bool do_cleanup)
		{
			Children.Remove(child);
			if (do_cleanup)
				child.Cleanup();
		}

		/// <summary>
		/// Empty here, unlike GameEngine2D, where these push and pop the node's transform on the
		/// matrix stack.
		/// </summary>
		public void PushTransform() { }
		public void PopTransform() { }

		public virtual void OnEnter()
		{
			foreach (Node child in Children.ToArray())
				child.OnEnter();
		}

		public virtual void OnExit()
		{
			foreach (Node child in Children.ToArray())
				child.OnExit();
		}

		public virtual void Update(float dt) { }

		public virtual void Draw() { }

		public virtual void DrawHierarchy()
		{
			if (!Visible)
				return;
			Draw();
			foreach (Node child in Children.ToArray())
				child.DrawHierarchy();
		}

		// Removes the node's (and its children's) scheduled updates.
		public virtual void Cleanup()
		{
			Scheduler.Instance.Unschedule(this);
			foreach (Node child in Children.ToArray())
				child.Cleanup();
		}
	}

	public class Camera2D
	{
		internal Camera2D() { }

		public void SetViewFromViewport() { }
	}

	public class Scene : Node
	{
		public Camera2D Camera { get; } = new Camera2D();

		public override void OnExit()
		{
			base.OnExit();
			Cleanup();
		}
	}

	public abstract class SpriteBase : Node
	{
		public Vector4 Color = Colors.White;
		public TRS Quad = TRS.Quad0_1;

		public bool FlipU { get; set; }
		public bool FlipV { get; set; }
		public TextureInfo TextureInfo { get; set; }
		public Vector2 Pivot { get; set; }

		public Matrix3 GetTransform()
		{
			float c = (float)Math.Cos(Angle), s = (float)Math.Sin(Angle);
			return new Matrix3(
				new Vector3(c * Scale.X, s * Scale.X, 0),
				new Vector3(-s * Scale.Y, c * Scale.Y, 0),
				new Vector3(Position.X, Position.Y, 1));
		}

		public abstract Vector2 CalcSizeInPixels();

		public void CenterSprite()
		{
			Quad.Centering(new Vector2(0.5f));
		}
	}

	public class SpriteUV : SpriteBase
	{
		public TRS UV = TRS.Quad0_1;

		public SpriteUV() { }

		public override Vector2 CalcSizeInPixels()
		{
			Vector2 size = TextureInfo.TextureSizef;
			return new Vector2(UV.S.X * size.X, UV.S.Y * size.Y);
		}
	}

	public class SpriteList : Node
	{
		public Vector4 Color = Colors.White;

		public TextureInfo TextureInfo { get; private set; }
		public SpriteRenderer.DefaultShader Shader { get; } = new SpriteRenderer.DefaultShader();
		public BlendMode BlendMode { get; set; }

		public SpriteList(TextureInfo texture_info) { TextureInfo = texture_info; }
	}

	public class Director
	{
		public static Director Instance { get; private set; }

		private Scene _next;

		// seconds of game time: 1/60 s a frame
		internal static double Clock;

		public GraphicsContextAlpha GL { get; private set; }
		public SpriteRenderer SpriteRenderer { get; } = new SpriteRenderer();
		public Scene CurrentScene { get; private set; }

		private Director(GraphicsContext context) { GL = new GraphicsContextAlpha(context); }

		// Each call starts afresh (a new Director and Scheduler), so a process can run the game more than once.
		public static void Initialize(uint sprites_capacity, uint draw_helpers_capacity, GraphicsContext context)
		{
			Instance = new Director(context);
			Scheduler.Instance = new Scheduler();
		}

		public void RunWithScene(Scene scene, bool manual_loop)
		{
			CurrentScene = scene;
			Console.WriteLine("scene: " + scene.GetType().Name);
			scene.OnEnter();
		}

		public void ReplaceScene(Scene scene)
		{
			_next = scene;
		}

		// Applies a pending ReplaceScene (old OnExit, then new OnEnter), then runs the scheduled updates of one 1/60 s frame.
		public void Update()
		{
			if (_next != null)
			{
				Scene old = CurrentScene, next = _next;
				_next = null;
				old?.OnExit();
				RunWithScene(next, true);
			}
			Clock += 1.0 / 60;
			Scheduler.Instance.Update(1f / 60f);
		}

		public void Render()
		{
			CurrentScene?.DrawHierarchy();
		}

		// Leaves the running scene (its OnExit), as the program ends.
		public static void Terminate()
		{
			Instance.CurrentScene?.OnExit();
		}
	}

	// Calls each scheduled node's Update(dt) every frame until the node is cleaned up.
	public class Scheduler
	{
		public static Scheduler Instance { get; internal set; }

		private class Entry { public Node Target; public int Priority; }
		private readonly List<Entry> _entries = new List<Entry>();

		public void ScheduleUpdateForTarget(Node target, int priority, bool paused)
		{
			Unschedule(target);
			if (paused)
				return;  // nothing resumes a paused target
			int i = _entries.Count;
			while (i > 0 && _entries[i - 1].Priority > priority)
				i--;
			_entries.Insert(i, new Entry { Target = target, Priority = priority });
		}

		internal void Unschedule(Node target)
		{
			_entries.RemoveAll(e => e.Target == target);
		}

		internal void Update(float dt)
		{
			foreach (Entry e in _entries.ToArray())
				if (_entries.Contains(e))
					e.Target.Update(dt);
		}
	}
}
