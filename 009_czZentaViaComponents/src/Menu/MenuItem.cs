namespace cz.ZentaVia.Components.Menu
{
	/// <summary>
	/// Menu item handed to the resolvers
	/// </summary>
	public class MenuItem
	{
	}

	/// <summary>
	/// State of a menu item given by <see cref="IItemStateResolver"/>
	/// </summary>
	public class ItemStateResult
	{
		public eItemState State { get; set; }
	}
}
