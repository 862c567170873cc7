using System;
using System.Reflection;

namespace lanritor
{
	// A method named in data (level attribute, cut scene step), called by reflection on a target.
	public class FXDelegate
	{
		const BindingFlags Flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		public object methodArg;

		readonly Type _type;
		readonly string _selector;
		readonly string _arg;
		MethodInfo _method;

		protected FXDelegate(Type type, string selector, string arg)
		{
			_type = type;
			_selector = selector;
			_arg = arg;
		}

		public bool valid
		{
			get { return _selector != null; }
		}

		// A method with one parameter gets methodArg, or else the string argument; no name, no target: nothing
		public void invoke(object target)
		{
			if (_selector == null || target == null)
				return;
			if (_method == null)
			{
				// Resolved once, on the first call, from whether an argument exists then; the
				// method found is cached.
				int wanted = methodArg != null || _arg != null ? 1 : 0;
				// The first method of this name is kept unless another has the wanted parameter
				// count.
				foreach (MethodInfo m in _type.GetMethods(Flags))
					if (m.Name == _selector && (_method == null || m.GetParameters().Length == wanted))
						_method = m;
				if (_method == null)
					throw new MissingMethodException(_type.Name, _selector);
			}
			// methodArg wins over the string argument.
			_method.Invoke(target, _method.GetParameters().Length == 0 ? null : new object[] { methodArg ?? _arg });
		}
	}
}
