using System;

namespace CompilerGenerated
{
	/// <summary>
	/// A callback taking a bool, such as a message box's answer, callable as Boo.Lang.ICallable.
	/// </summary>
	public sealed class BoolCallable : Boo.Lang.ICallable
	{
		private readonly Action<bool> handler;

		public BoolCallable(Action<bool> handler)
		{
			this.handler = handler;
		}

		public object Call(object[] args)
		{
			handler((bool)args[0]);
			return null;
		}
	}
}
