namespace GraphoGame
{
	public delegate void BoolDelegate(bool value);
}
