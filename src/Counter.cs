/*
 * Tracks a non-negative count of matched Increase and Decrease calls; IsValid is true while any
 * remain outstanding.
 */
using UnityEngine;

public class Counter 
{
    public Counter()
    {
        count = 0;
    }

    int count;

    public void Increase(){
        ++count;
    }

    public void Decrease(){
        // At zero the count stays at zero and an error is logged instead.
        if (count > 0)
            --count;
        else
            DebugEx.LogError("Mismatched decrease call to counter.");
    }

    public void Reset(){
        count = 0;
    }

    public bool IsValid(){
        return count > 0;
    }
}
