/*
 * Declares a type that adds nothing to what Inspectable provides.
 */
using UnityEngine;

public class Fabricator : Inspectable
{

}
