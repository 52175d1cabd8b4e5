using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace Prime31.GoKitLite
{
	/// <summary>
	/// Alpha of a text object, for TextAlphaTweenProperty: its TMP_Text if it has one, else its Text.
	/// </summary>
	public static class TextAlphaExtensions
	{
		public static Action<float> GetTextAlphaSetter( this GameObject target )
		{
			Graphic text = TextOf( target );
			return alpha => { Color color = text.color; color.a = alpha; text.color = color; };
		}

		public static Func<float> GetTextAlphaGetter( this GameObject target )
		{
			Graphic text = TextOf( target );
			return () => text.color.a;
		}

		private static Graphic TextOf( GameObject target )
		{
			TMP_Text tmp = target.GetComponent<TMP_Text>();
			if( tmp != null )
				return tmp;
			return target.GetComponent<Text>();
		}
	}
}
