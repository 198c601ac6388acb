/*
 * Observer side of the pairing with ISubject; Update takes no arguments.
 */
namespace ComponentInterface
{
    using System;
    /// <summary>
    /// 观察者。
    /// </summary>
    public interface IObserver
    {
        void Update();
    }  
}
