/*
 * Runs one callback as a single step of an animation sequence and finishes at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Game.Client.Mono.Widget
{
    public class FunctionCB<T> : MyAnimation
    {
        Action FuncCB1;
        Action<T> FuncCB2;

        List<T> arg = new List<T>();

        public FunctionCB ( Action CB )
        {
            FuncCB1 = CB;
        }

        public FunctionCB ( Action<T> CB , T p )
        {
            FuncCB2 = CB;
            arg.Add ( p );
        }

        public override void update ()
        {
            if ( IsEnd )
                return;
            // Only the callback set by the constructor used is present; it runs once, and later
            // updates return early.
            if ( FuncCB1 != null )
                FuncCB1 ();
            else if ( FuncCB2 != null )
                FuncCB2 ( arg [ 0 ] );
            IsEnd = true;
        }

    }
}// namespace end
