namespace lanritor
{
	// FXDelegate whose method is looked up on T (its private and static methods too)
	public class FXDelegate<T> : FXDelegate
	{
		/// <summary>
		/// arg is passed as a string when methodArg is null.
		/// </summary>
		public FXDelegate(string selector, string arg = null)
			: base(typeof(T), selector, arg)
		{
		}
	}
}
