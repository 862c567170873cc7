/*
 * Checks UI building blocks: bitmap-font label layout, menu touch tracking, calls by method name,
 * time-stepped effects, and texture reference counts in a cache. Labels and the cache load real
 * font and image files from res.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Xunit;

namespace lanritor.Tests
{
	public class UiTests
	{
		[Fact]
		public void LabelWidthFollowsTextAndFontAndValueRelaysOut()
		{
			CCBMFontLabel one = CCBMFontLabel.create("W", "res/fonts/earth_white_35.fnt");
			CCBMFontLabel label = CCBMFontLabel.create("WW", "res/fonts/earth_white_35.fnt", 3);
			CCBMFontLabel big = CCBMFontLabel.create("WW", "res/fonts/earth_white_55.fnt");

			Assert.True(one.width > 0);
			// Width adds up per glyph, so two W's are exactly twice one W.
			Assert.Equal(2 * one.width, label.width);
			Assert.True(big.width > label.width && big.height > label.height);
			// Each glyph is its own child node.
			Assert.Equal(2, label.Children.Count);

			label.Value = "W W\nWW";
			Assert.Equal(5, label.Children.Count);
			// The newline gives two lines, so the height doubles. The space on the first line
			// makes it wider than two W's.
			Assert.Equal(2 * one.height, label.height);
			Assert.True(label.width > 2 * one.width);

			label.Value = "WWW";
			Assert.Equal(3 * one.width, label.width);
			// Setting a shorter value relays out from scratch, leaving only the new glyphs.
			Assert.Equal(3, label.Children.Count);
		}

		[Fact]
		public void MenuTapDisabledItemAndDragOut()
		{
			FXMenu menu = new FXMenu();
			// Item 1 answers touches inside the 50 by 50 square at the origin.
			menu.AddItem(1, new ImageRect(0, 0, 50, 50), null);
			// A 20 by 10 sprite centred at (100,100) spans x 90..110 and y 95..105. A padding of
			// 10 widens that to 80..120 and 85..115.
			CCSprite sprite = new CCSprite { width = 20, height = 10, position = new Vector2(100, 100), anchorPoint = new Vector2(0.5f, 0.5f) };
			FXMenuItem item = menu.AddItemWithSprite(2, sprite, 10);

			Assert.True(menu.TouchesBegan(new Vector2(10, 10)));
			Assert.True(menu.TouchesEnded(new Vector2(12, 12)));
			Assert.Equal(1, menu.selectedItem.itemID);

			// inside the padding; leaving keeps the selection, releasing outside drops it
			Assert.True(menu.TouchesBegan(new Vector2(118, 113)));
			Assert.Same(item, menu.selectedItem);
			// A pressed item is scaled to 1.1 and set back to 1 when the touch ends.
			Assert.Equal(1.1f, sprite.scale, 3);
			Assert.False(menu.TouchesMoved(new Vector2(200, 200)));
			Assert.Same(item, menu.selectedItem);
			Assert.False(menu.TouchesEnded(new Vector2(200, 200)));
			Assert.Null(menu.selectedItem);
			Assert.Equal(1f, sprite.scale);

			menu.GetItem(1).enabled = false;
			// A disabled item ignores the tap and selects nothing.
			Assert.False(menu.TouchesBegan(new Vector2(10, 10)));
			Assert.Null(menu.selectedItem);
		}

		public class Target
		{
			public object got;
			public void take(string s) { got = s; }
			public void takeStep(object step) { got = step; }
			/// <summary>
			/// The counter is static and the method is private, so the tests read its effect
			/// through the instance property.
			/// </summary>
			static int _statics;
			static void hidden() { _statics++; }
			public int statics { get { return _statics; } }
		}

		[Fact]
		public void DelegateCallsNamedMethodWithItsArgument()
		{
			Target t = new Target();
			// The string given at construction is passed to take.
			new FXDelegate<Target>("take", "5").invoke(t);
			Assert.Equal("5", t.got);

			FXDelegate withArg = new FXDelegate<Target>("takeStep");
			// An argument set after construction is passed as well, here the test object itself.
			withArg.methodArg = this;
			withArg.invoke(t);
			Assert.Same(this, t.got);

			int before = t.statics;
			// The lookup must also reach a private static method.
			new FXDelegate<Target>("hidden").invoke(t);
			Assert.Equal(before + 1, t.statics);

			FXDelegate none = new FXDelegate<Target>((string)null);
			Assert.False(none.valid);
			// Calling an invalid delegate must return without throwing.
			none.invoke(t);
		}

		[Fact]
		public void EffectsReachTheirEndAndStop()
		{
			FXFlickerEffect fade = new FXFlickerEffect();
			// init returns the start value. At -500 per second, 255 reaches 0 in about 31 frames,
			// well under 100, and stops exactly there.
			Assert.Equal(255f, fade.init(255, 0, -500, 1));
			float v = 255;
			for (int i = 0; i < 100 && fade.active; i++)
				v = fade.step(1 / 60f);
			Assert.False(fade.active);
			Assert.Equal(0f, v);

			FXFlickerEffect pulse = new FXFlickerEffect();
			pulse.init(1.0f, 1.1f, 2.0f, 2);
			float max = 0;
			for (int i = 0; i < 100 && pulse.active; i++)
				max = Math.Max(max, v = pulse.step(1 / 60f));
			Assert.False(pulse.active);
			// The pulse must peak exactly at 1.1 and finish back at 1.0.
			Assert.Equal(1.1f, max);
			Assert.Equal(1.0f, v);

			FXInfinityFlickerEffect bounce = new FXInfinityFlickerEffect();
			// Each leg of 205 at 400 per second takes about 31 frames. So 300 frames hold roughly
			// nine turns, and the endless effect is still active.
			Assert.Equal(50f, bounce.init(50, 255, 400));
			int turns = 0;
			float last = 50, dir = 1;
			for (int i = 0; i < 300; i++)
			{
				v = bounce.step(1 / 60f);
				Assert.InRange(v, 50f, 255f);
				// Counts each change of direction between frames.
				if (Math.Sign(v - last) == -dir) { turns++; dir = -dir; }
				last = v;
			}
			Assert.True(turns >= 8 && bounce.active);

			FXTrigFlickerEffect wobble = new FXTrigFlickerEffect();
			wobble.init(20, 0.02f, 2, 5);
			Assert.NotEqual(0f, wobble.step(1 / 60f));
			for (int i = 0; i < 60; i++)
				v = wobble.step(1 / 60f);
			Assert.False(wobble.active);
			// After one second of frames the wobble has stopped and settled at 0.
			Assert.Equal(0f, v);

			FXLinearMoveEffect move = new FXLinearMoveEffect();
			move.init(new Vector2(0, 0), new Vector2(0, 80), 0.2f);
			bool half = false;
			Vector2 p = Vector2.Zero;
			for (int i = 0; i < 200 && move.active; i++)
			{
				p = move.step(1 / 60f);
				// Progress is a percentage: it passes 50 mid-move and ends at exactly 100 with the
				// exact end point.
				half |= move.active && move.progress > 50;
			}
			Assert.True(half && !move.active);
			Assert.Equal(new Vector2(0, 80), p);
			Assert.Equal(100f, move.progress);

			FXAnimationEffect anim = new FXAnimationEffect();
			anim.init(3, 0.1f);
			// Three frames of 0.1 s each. At 0.06 s total there is no change (-1). At 0.12 s it
			// shows frame 1, at 0.22 s frame 2, and at 0.32 s it wraps to 0.
			Assert.Equal(-1, anim.step(0.06f));
			Assert.Equal(1, anim.step(0.06f));
			Assert.Equal(2, anim.step(0.1f));
			Assert.Equal(0, anim.step(0.1f));
		}

		[Fact]
		public void TextureCacheKeepsATextureAnotherUserHolds()
		{
			// a cache of its own: scenes other tests leave open hold textures in the shared one
			CCTextureCache cache = new CCTextureCache();
			const string path = "/Application/res/credits.png";
			TextureInfo first = cache.AddImage(path, true);
			Assert.Same(first, cache.AddImage(path, true));

			cache.RemoveTextureByName(path);
			cache.RemoveUnusedTextures();
			// The path was added twice, so one removal leaves it held, and the sweep keeps the
			// same texture.
			Assert.Same(first, cache.AddImage(path, true));

			cache.RemoveTextureByName(path);
			cache.RemoveTextureByName(path);
			cache.RemoveUnusedTextures();
			// Three adds against three removals leave no holder, so the sweep frees it and a new
			// add loads a new texture.
			Assert.NotSame(first, cache.AddImage(path, true));
		}
	}
}
