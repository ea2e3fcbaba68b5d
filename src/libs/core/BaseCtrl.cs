/*
 * Lazily creates one T through its parameterless constructor on the first read of instance, then
 * returns it thereafter.
 */
using System;

namespace libs.core
{
    public class BaseCtrl<T> where T : class
    {
        static private T _instance;
        static public T instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Activator.CreateInstance<T>();
                }
                return _instance;
            }
        }
    }
}
