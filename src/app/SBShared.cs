using System.Collections.Generic;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace lanritor
{
	public class SBShared
	{
		static SBShared _shared;
		static SBSpriteMap _map;

		// the store answers unpaid here; only the game's own assembly (and its tests) may change it
		public static bool IsTrial { get; internal set; } = true;

		public static SBShared Shared()
		{
			if (_shared == null)
				_shared = new SBShared();
			return _shared;
		}

		public static SBSpriteMap Map
		{
			get
			{
				if (_map == null)
					_map = new SBSpriteMap("res/sprites.map");
				return _map;
			}
		}

		public SBObjectsDefinitions definitions;
		public Fluid fluid;
		public FluidRenderer fluidRenderer;
		public CCSpriteAtlas atlas;
		public Node rootNode;
		public SBStaticForces forces;
		public SBLinearForces linearForces;
		public bool antigravityMode;
		public List<CCSpriteAtlas> objectAtlasesArray = new List<CCSpriteAtlas>();

		SBShared()
		{
			SBSpriteMap map = Map;
		}

		// the level's atlas for level_common sprites, else one extra atlas per file for the current level
		public CCSpriteAtlas atlasForSprite(string spriteName)
		{
			string file = Map.atlasForNamedSprite(spriteName);
			string fileName = "/Application/" + file;
			if (atlas != null && atlas.FileName == fileName)
				return atlas;

			foreach (CCSpriteAtlas objectAtlas in objectAtlasesArray)
				if (objectAtlas.FileName == fileName)
					return objectAtlas;

			CCSpriteAtlas newAtlas = CCSpriteAtlasExtended.create(file);
			rootNode.AddChild(newAtlas);
			objectAtlasesArray.Add(newAtlas);
			return newAtlas;
		}

		public void clearObjectAtlases()
		{
			objectAtlasesArray.Clear();
		}
	}
}
