/*
 * An empty component: it has no fields, no methods and no behaviour.
 */
using UnityEngine;

public class PlayerChangeEquiptment : MonoBehaviour {
}
