using UnityEngine;
using System;


namespace Prime31.GoKitLite
{
	/// <summary>
	/// uses the GetTextAlphaSetter and GetTextAlphaGetter extension methods
	/// </summary>
	public class TextAlphaTweenProperty : ITweenable
	{
		private Action<float> _setter;
		private Func<float> _getter;

		private bool _isRelative;
		private float _targetValue;
		private float _startValue;
		private float _diffValue;
		

		public TextAlphaTweenProperty( GameObject target, float endValue, bool isRelative = false )
		{
			// cache our setter/getter
			_setter = target.GetTextAlphaSetter();
			_getter = target.GetTextAlphaGetter();

			_targetValue = endValue;
			_isRelative = isRelative;
		}

		/// <summary>
		/// This method should be called whenever the tween is started. It will give it a chance to cache state variables
		/// and generally get setup for use.
		/// </summary>
		public void prepareForUse()
		{
			// Read here rather than in the constructor, so the tween starts from the alpha the
			// text has at start time. Example: start 0.2 with end 1 gives a diff of 0.8, and
			// easedTime 0.5 sets 0.6.
			_startValue = _getter();

			// Relative mode treats endValue as an offset: from 0.2 with endValue 0.5, the tween
			// ends at 0.7.
			if( _isRelative )
				_diffValue = _targetValue;
			else
				_diffValue = ( _targetValue - _startValue );
		}

		/// <summary>
		/// This method will be called on every frame while the tween is running
		/// </summary>
		/// <param name="easedTime">Eased time.</param>
		public void tick( float easedTime )
		{
			_setter( _startValue + _diffValue * easedTime );
		}
	}
}
