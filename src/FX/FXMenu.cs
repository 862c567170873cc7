using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;

namespace lanritor
{
	// Touch menu (not a node): items hit-tested in the caller's coordinates, one selected item per touch.
	public class FXMenu
	{
		List<FXMenuItem> _items = new List<FXMenuItem>();

		public FXMenuItem selectedItem { get; private set; }
		public bool disabled;

		public FXMenuItem AddItem(int id, ImageRect rect, CCSprite sprite)
		{
			// Hits use the fixed rect; the sprite only shows the press and the enabled state.
			FXMenuItem item = new FXMenuItem { itemID = id, rect = rect, sprite = sprite };
			_items.Add(item);
			return item;
		}

		public FXMenuItem AddItemWithSprite(int id, CCSprite sprite, int pad = 0)
		{
			return AddItemWithSprite(id, sprite, pad, pad);
		}

		public FXMenuItem AddItemWithSprite(int id, CCSprite sprite, int padX, int padY)
		{
			// The hit area follows the sprite, grown by the padding on each side.
			FXMenuItem item = new FXMenuItem { itemID = id, sprite = sprite, fromSprite = true, padX = padX, padY = padY };
			_items.Add(item);
			return item;
		}

		public FXMenuItem GetItem(int id)
		{
			return _items.Find(item => item.itemID == id);
		}

		public bool TouchesBegan(Vector2 p)
		{
			// Only a new touch is blocked; a selection made earlier still gets moved and ended.
			if (disabled)
				return false;
			UnselectItems();
			// Items are tried in the order added, so where two overlap the earlier one takes the
			// touch.
			selectedItem = _items.Find(item => item.enabled && item.contains(p));
			if (selectedItem == null)
				return false;
			selectedItem.highlight(true);
			return true;
		}

		// False once the finger has left the selected item; the item stays selected (inventory drag-out)
		public bool TouchesMoved(Vector2 p)
		{
			if (selectedItem == null)
				return false;
			bool inside = selectedItem.contains(p);
			selectedItem.highlight(inside);
			return inside;
		}

		// True for a tap: released on the selected item, which stays selected; otherwise the selection is dropped
		public bool TouchesEnded(Vector2 p)
		{
			if (selectedItem == null)
				return false;
			selectedItem.highlight(false);
			if (selectedItem.contains(p))
			{
				if (selectedItem.tapSound)
					SBSounds.play(sbSoundTypes.SOUND_TAP);
				return true;
			}
			selectedItem = null;
			return false;
		}

		public void UnselectItems()
		{
			if (selectedItem != null)
				selectedItem.highlight(false);
			selectedItem = null;
		}

		public void EnableAllItems()
		{
			setAll(true, 255.0f);
		}

		public void DisableAllItems()
		{
			setAll(false, 50.0f);
		}

		void setAll(bool enabled, float opacity)
		{
			foreach (FXMenuItem item in _items)
			{
				item.enabled = enabled;
				if (item.sprite != null)
					item.sprite.opacity = opacity;
			}
		}

		public void Cleanup()
		{
			// Unselect first so the pressed sprite gets its scale back.
			UnselectItems();
			_items.Clear();
		}
	}
}
