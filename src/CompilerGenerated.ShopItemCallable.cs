using System;

namespace CompilerGenerated
{
	/// <summary>
	/// The callable type Boo made for a shop item's grant, a method taking the bought item
	/// (IAPShopItem.purchaseItemCallback). Two are equal when they call the same method of the same
	/// object, which is how the shop tells a ship from the other items.
	/// </summary>
	[System.Serializable]
	public class ShopItemCallable : Boo.Lang.ICallable
	{
		private readonly Action<IAPShopItem> method;

		public ShopItemCallable(Action<IAPShopItem> method)
		{
			this.method = method;
		}

		public object Call(object[] args)
		{
			method((IAPShopItem)args[0]);
			return null;
		}

		public override bool Equals(object other)
		{
			ShopItemCallable o = other as ShopItemCallable;
			return o != null && o.method == method;
		}

		public override int GetHashCode()
		{
			return method.GetHashCode();
		}
	}
}
