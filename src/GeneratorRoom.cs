/*
 * BaseRoom subclass whose UseResource override has an empty body.
 */
using UnityEngine;

public class GeneratorRoom : BaseRoom
{
    protected override void UseResource()
    {
       
    }
}
