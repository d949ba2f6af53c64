/*
 * Contract for components exposing enumerators that play show and hide animations.
 */
using UnityEngine;
using System.Collections;

public interface IAnimationHandler
{
	IEnumerator CoShowAnimation();
	IEnumerator CoHideAnimation();
}
