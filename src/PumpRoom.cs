/*
 * BaseRoom subclass overriding UseResource and UseParameters with empty bodies.
 */
using UnityEngine;

public class PumpRoom : BaseRoom
{
    protected override void UseResource()
    {
       
    }

    protected override void UseParameters()
    {

    }
}
