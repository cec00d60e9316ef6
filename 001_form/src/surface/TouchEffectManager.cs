/*
 * Keeps one shared, lazily created list of live touch effects that is stepped by Frame and
 * rendered by Draw, with each effect tied to a surface, an id and a component key. New effects
 * come from a pool in effectsBuffer_ that only grows, so finished effects are reused instead of
 * reallocated. Frame and every filtered remove walk the list backward, so removing at index i
 * never shifts an element that has not yet been visited.
 */
using System;
using kairo.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.surface;

namespace surface
{

	public class TouchEffectManager
	{

		/// <summary>
		/// Active effects, in the order they are stepped and drawn; entries also stay in
		/// effectsBuffer_ after removal.
		/// </summary>
		public FastVector<TouchEffect> effects = new FastVector<TouchEffect>();
		private FastVector<TouchEffect> effectsBuffer_ = new FastVector<TouchEffect>();

		internal static TouchEffectManager instance_ = null;

        public static TouchEffectManager GetInstance()
        {
            if (instance_ != null)
            {
                return instance_;
            }
            instance_ = new TouchEffectManager();
            return instance_;
        }

        private TouchEffectManager()
        {
        }

		public void Add(TouchEffect effect)
		{
			effects.Add(effect);
		}

		public void Frame()
		{
			for (int i = effects.Size() - 1; i >= 0; i--)
			{
				// An effect's Frame returns true once it has finished, and it is dropped in the
				// same pass.
				bool dead = effects.ElementAt(i).Frame();
				if (dead)
				{
					effects.RemoveElementAt(i);
				}
			}
		}

		public void Draw(Graphics g)
		{
			for (int i = 0; i < effects.Size(); i++)
			{
				// Each effect is drawn in its own try, so one throwing effect is logged (only when
				// Config.PRINT) and the rest still draw.
				try
				{
					effects.ElementAt(i).Draw(g);
				}
				catch (System.Exception e) { if (Config.PRINT) { Log.Info(e); } }
			}
		}

		public void Clear()
		{
			for (int i = effects.Size() - 1; i >= 0; i--)
			{
				RemoveEffect(i);
			}
			effects.RemoveAllElementsKeep();
		}

		public void RemoveEffect(TouchEffect effect)
		{
			effects.RemoveElement(effect);
		}

		public void RemoveEffect(int index)
		{
			effects.RemoveElementAt(index);
		}

		public void RemoveSurface(SurfaceBase surface)
		{
			for (int i = effects.Size() - 1; i >= 0; i--)
			{
				if (effects.ElementAt(i).surface_ == surface)
				{
					RemoveEffect(i);
				}
			}
		}

		public void RemoveId(int id)
		{
			for (int i = effects.Size() - 1; i >= 0; i--)
			{
				if (effects.ElementAt(i).id_ == id)
				{
					RemoveEffect(i);
				}
			}
		}

		public void RemoveComponentId(SurfaceBase surface, int componentId)
		{
			for (int i = effects.Size() - 1; i >= 0; i--)
			{
				TouchEffect effect = effects.ElementAt(i);
				// Matches only effects on the same surface whose key maps to the given component
				// id through TouchComponent.GetId.
				if (effect.surface_ == surface && TouchComponent.GetId(effect.key_) == componentId)
				{
					RemoveEffect(i);
				}
			}
		}

		public void RemoveComponentKey(SurfaceBase surface, long componentKey)
		{
			for (int i = effects.Size() - 1; i >= 0; i--)
			{
				TouchEffect effect = effects.ElementAt(i);
				if (effect.surface_ == surface && effect.key_ == componentKey)
				{
					RemoveEffect(i);
				}
			}
		}

		public TouchEffect AddEffect(SurfaceBase surface, int id, float x, float y, TouchComponent component)
		{
			return AddEffect(surface, id, x, y, component, null);
		}

		public TouchEffect AddEffect(SurfaceBase surface, int id, float x, float y, TouchComponent component, object arg)
		{
			TouchEffect addition = null;
			// The first pooled effect not in the active list is reused; for example, with three
			// pooled effects of which the first two are active, the third is picked.
			for (int i = 0; i < effectsBuffer_.Size(); i++)
			{
				TouchEffect effect = effectsBuffer_.ElementAt(i);
				if (effects.Contains(effect))
				{
					continue;
				}
				addition = effect;
				break;
			}
			if (addition == null)
			{
				// The new effect stays in the pool for good, so the pool ends up as large as the
				// highest number of effects ever active at once.
				effectsBuffer_.Add(addition = new TouchEffect());
			}
			addition.Init(surface, id, x, y, component, arg);
			Add(addition);
			return addition;
		}
	}
}
