/*
 * Holds an inspector label, a linked object, and a GoTo string marked with a "Select" action
 * button.
 */
using MimeDex.Extensions;
using UnityEngine;

public class Favourites : MonoBehaviour
{
	[SerializeField] protected string label;
	[SerializeField] protected GameObject item;
	[ActionButton("Select")]
	[SerializeField] protected string GoTo;
}
