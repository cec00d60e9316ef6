using System.Collections.Generic;

using bririlin.unity.form;
using bririlin.unity.ui;

namespace bririlin.unity.component
{
	/// <summary>
	/// A part of a form's screen that updates and draws itself. Touch areas registered while it
	/// draws are tied to it through Current.
	/// </summary>
	public abstract class UIComponent
	{
		/// <summary>
		/// Normal components belong to their form only; Float ones are also found from the other
		/// forms of the manager.
		/// </summary>
		public enum DisplayModes
		{
			Normal,
			Float
		}

		/// <summary>Every component added to a form, in the order they were added.</summary>
		private static List<UIComponent> hierarchy_ = new List<UIComponent>();

		/// <summary>The component drawing now, or null outside a component's Draw.</summary>
		public static UIComponent Current { get; private set; }

		/// <summary>The form the component was added to.</summary>
		public FormBase Form { get; set; }

		public DisplayModes DisplayMode { get; set; }

		public int Layer { get; set; }

		public string Name { get; set; }

		/// <summary>Display mode used when the component is added without one.</summary>
		public virtual DisplayModes DefaultDisplayMode
		{
			get { return DisplayModes.Normal; }
		}

		/// <summary>Layer used when the component is added without one.</summary>
		public virtual int DefaultLayer
		{
			get { return 0; }
		}

		/// <summary>
		/// Registers the component in the list of all components; a component is listed once.
		/// </summary>
		public static void AddComponentHierarchy(UIComponent component)
		{
			if (!hierarchy_.Contains(component))
			{
				hierarchy_.Add(component);
			}
		}

		/// <summary>
		/// Tells the component it now belongs to the form.
		/// </summary>
		public void InvokeAddComponent(FormBase form)
		{
			Form = form;
			OnAddComponent(form);
		}

		/// <summary>
		/// Takes the component out of its form and of the list of all components, then tells it.
		/// </summary>
		public void InvokeRemoveComponent(UIComponent component)
		{
			FormBase form = component.Form;
			if (form != null)
			{
				form.Components.Remove(component);
			}
			hierarchy_.Remove(component);
			component.Form = null;
			component.OnRemoveComponent(form);
		}

		/// <summary>
		/// Draws the component; while it draws, Current is this component.
		/// </summary>
		public void Draw(Graphics g)
		{
			UIComponent last = Current;
			Current = this;
			try
			{
				OnDraw(g);
			}
			finally
			{
				Current = last;
			}
		}

		/// <summary>Updates the component once a frame.</summary>
		public abstract void Update();

		/// <summary>Draws the component's picture.</summary>
		protected abstract void OnDraw(Graphics g);

		/// <summary>Called when the component was added to the form.</summary>
		protected abstract void OnAddComponent(FormBase form);

		/// <summary>Called when the component was taken out of the form.</summary>
		protected abstract void OnRemoveComponent(FormBase form);
	}
}
