/*
 * Base type for evaluation engines. It holds a native instance handle, the current
 * EvaluatingResult and the user-model flags. It declares virtual methods for an evaluation session
 * whose defaults do nothing and return 0, an empty string or the stored result. The tracking and
 * VAD-timeout callbacks are static, so they are shared by all instances.
 */
using System;
using MelroFen.Common;


namespace Evaluater
{
    [Serializable]
    public  class OREBase : IDisposable
    {
        /// <summary>
        /// Static and null until assigned, so one handler serves every engine instance.
        /// </summary>
        public static Action<string, TrackingInfo> OnTracking;
        public static Action<string> OnVADTimeOut;
        
        public IntPtr EvalInstance
        {
            get { return evalInstance; }
            set { evalInstance = value; }
        }     

        public string EngineVersion { get; set; }

        public EvaluatingResult EvalResult
        {
            get
            {
                return e;
            }
            set
            {
                e = value;
            }
        }

        /// <summary>
        /// Options are stored on the result object, so replacing EvalResult also changes what this
        /// returns. The setter reads value.EngineVersion, so value must not be null.
        /// </summary>
        public EvalOptions EvalOptions
        {
            get
            {
                return e.EvalOptions;
            }
            set
            {
                e.EvalOptions = value;
                this.EngineVersion = value.EngineVersion;
            }
        }

        public bool UserAdaptMode
        {
            get { return userAdaptMode; }
            set { userAdaptMode = value; }
        }

        public bool EnableUserModel
        {
            get { return enableUserModel; }
            set { enableUserModel = value; }
        }

        protected EvaluatingResult e = new EvaluatingResult();
        protected bool userAdaptMode;
        /// <summary>
        /// The user model is on by default, and adapt mode is off.
        /// </summary>
        protected bool enableUserModel = true;

        /// <summary>
        /// IntPtr.Zero means no native instance has been set.
        /// </summary>
        protected IntPtr evalInstance = IntPtr.Zero;

        public virtual string GetEnginePath()
        {
            return String.Empty;
        }

        public virtual string CreateEvalInstacne(string userId)
        {
            return String.Empty;
        }
               
        public virtual int EvaluateBegin(EvalOptions evalOptions, byte[] evalPaper)
        {
            return 0;
        }

        public virtual int AudioWrite(byte[] audioData, int audioFlag, int dataLength)
        {
            return 0;
        }

        public virtual void EvaluateEnd()
        {
        }
               
        /// <summary>
        /// The default returns the same object held in EvalResult, not a copy.
        /// </summary>
        public virtual EvaluatingResult GetResult()
        {
            return e;
        }
               
        public virtual string GetResultXml()
        {
            return String.Empty;
        }

        public virtual void WaitEvalFinish()
        {
        }

        public virtual int SaveUserModel()
        {           
            return 0;
        }        
        
        public virtual void Dispose()
        {         
        }

    }
}
