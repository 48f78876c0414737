/*
 * Plain timer record that holds a tick count, stop and delete flags, a target object and a class
 * name. The constructor sets delete to false.
 */
using System;
using UnityEngine;

namespace SimpleFramework.Manager
{
    public class TimerInfo
    {
        public long tick;
        public bool stop;
        public bool delete;
        public UnityEngine.Object target;
        public string className;

        public TimerInfo(string className, UnityEngine.Object target)
        {
            this.className = className;
            this.target = target;
            this.delete = false;
        }
    }
}
