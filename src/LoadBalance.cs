using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Enumerator used as a frame counter. MoveNext returns true, which a coroutine treats as still
/// waiting, until it has been called maxNum times.
/// </summary>
class LoadBalance : IEnumerator
{
    public int maxNum;
    public int curNum;

    public LoadBalance(int num)
    {
        curNum = 0;
        maxNum = num;
    }

    public object Current
    {
        get { return 0; }
    }

    public void Reset()
    {

    }

    public bool MoveNext()
    {
        var complete = curNum >= maxNum;
        if (!complete)
        {
            curNum++;
        }

        // As with a normal enumerator, false means the count is reached.
        return !complete;
    }
}
