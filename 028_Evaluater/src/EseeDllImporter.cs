/*
 * Loads a native evaluation library at run time, using LoadLibrary on Windows and dlopen
 * elsewhere, and exposes its exports as instance methods. Each wrapper looks up its export by name
 * through Fn on every call, turns the address into the matching private delegate type, calls it
 * and returns the engine's int code unchanged. Every instance whose library loads is added to a
 * shared static list, and ISEUninitialize walks that list to uninitialize all of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace MelroFen.Common
{
    /// <summary>
    /// Loads the evaluation engine (iFlySE.dll) from the given path and calls its exports.
    /// </summary>
    public unsafe class EseeDllImporter
    {
        /// <summary>
        /// Native code calls back through this delegate after ISEInputBegin; marshalling does not
        /// keep the delegate alive, so the caller must hold a reference for as long as the engine
        /// may call it.
        /// </summary>
        public delegate int iSECallBack(IntPtr hInst, uint eEventID, uint wParam, uint lParam, IntPtr pUserData);

        /// <summary>
        /// One delegate type per export, matching its native signature; string parameters use the
        /// default ANSI marshalling for delegates, and calls use the platform's default calling
        /// convention.
        /// </summary>
        private delegate int InitializeFn(IntPtr reserved);
        private delegate int UninitializeFn();
        private delegate int CreateInstanceFn(ref IntPtr inst, IntPtr p1, IntPtr p2);
        private delegate int DestroyInstanceFn(ref IntPtr inst);
        private delegate int SetParamFn(IntPtr inst, string name, string value, int len);
        private delegate int InputBeginFn(IntPtr inst, byte[] paper, int len, iSECallBack cb, IntPtr userData);
        private delegate int InputAppendFn(IntPtr inst, byte[] data, int len);
        private delegate int InputFinishFn(IntPtr inst, IntPtr reserved);
        private delegate int GetResultFn(IntPtr inst, IntPtr paperLevel, IntPtr result, ref int userCommand, ref int ruleLevel, byte* audio, ref uint frames, ref uint bytes);
        private delegate int GetResultXMLSizeFn(IntPtr inst, ref int size);
        private delegate int GetResultXMLFn(IntPtr inst, byte[] buffer, int size, IntPtr reserved);
        private delegate int LoadUserModelFn(string path, ref int handle, byte* userId, IntPtr reserved);
        private delegate int BindUserModelFn(IntPtr inst, int handle, int flag);
        private delegate int UnloadUserModelFn(int handle);
        private delegate int SaveUserModelFn(IntPtr inst, string path, byte* userId);

        /// <summary>
        /// Shared by all instances and locked on itself; an instance is added only after its
        /// library has loaded.
        /// </summary>
        private static readonly List<EseeDllImporter> loaded = new List<EseeDllImporter>();
        private readonly IntPtr module;

        public EseeDllImporter(string dllPath)
        {
            // Other platforms use '/', so a path such as "a\\b.so" becomes "a/b.so" before dlopen.
            if (Path.DirectorySeparatorChar != '\\')
            {
                dllPath = dllPath.Replace('\\', '/');
            }
            module = IsWindows ? LoadLibrary(dllPath) : dlopen(dllPath, 2);
            // A zero handle means the load failed; throwing here means every constructed instance
            // holds a non-zero module for Fn to search.
            if (module == IntPtr.Zero)
            {
                throw new DllNotFoundException(dllPath);
            }
            lock (loaded)
            {
                loaded.Add(this);
            }
        }

        public int ISEInitialize(IntPtr reserved) { return Fn<InitializeFn>("ISEInitialize")(reserved); }

        /// <summary>
        /// Uninitializes every loaded engine.
        /// </summary>
        public static int ISEUninitialize()
        {
            // The result is that of the last library called, or 0 when none is loaded; for
            // example, two libraries returning 0 and then 3 give 3, and earlier codes are not
            // returned.
            int ret = 0;
            lock (loaded)
            {
                foreach (EseeDllImporter importer in loaded)
                {
                    // The lock is held across the native calls, so a constructor on another thread
                    // waits until all of them have finished.
                    ret = importer.Fn<UninitializeFn>("ISEUninitialize")();
                }
            }
            return ret;
        }

        public int ISECreateInstance(ref IntPtr inst, IntPtr p1, IntPtr p2) { return Fn<CreateInstanceFn>("ISECreateInstance")(ref inst, p1, p2); }
        public int ISEDestroyInstance(ref IntPtr inst) { return Fn<DestroyInstanceFn>("ISEDestroyInstance")(ref inst); }
        public int ISESetParam(IntPtr inst, string name, string value, int len) { return Fn<SetParamFn>("ISESetParam")(inst, name, value, len); }
        public int ISEInputBegin(IntPtr inst, byte[] paper, int len, iSECallBack cb, IntPtr userData) { return Fn<InputBeginFn>("ISEInputBegin")(inst, paper, len, cb, userData); }
        public int ISEInputAppend(IntPtr inst, byte[] data, int len) { return Fn<InputAppendFn>("ISEInputAppend")(inst, data, len); }
        public int ISEInputFinish(IntPtr inst, IntPtr reserved) { return Fn<InputFinishFn>("ISEInputFinish")(inst, reserved); }
        public int ISEGetResult(IntPtr inst, IntPtr paperLevel, IntPtr result, ref int userCommand, ref int ruleLevel, byte* audio, ref uint frames, ref uint bytes) { return Fn<GetResultFn>("ISEGetResult")(inst, paperLevel, result, ref userCommand, ref ruleLevel, audio, ref frames, ref bytes); }
        public int ISEGetResultXMLSize(IntPtr inst, ref int size) { return Fn<GetResultXMLSizeFn>("ISEGetResultXMLSize")(inst, ref size); }
        public int ISEGetResultXML(IntPtr inst, byte[] buffer, int size, IntPtr reserved) { return Fn<GetResultXMLFn>("ISEGetResultXML")(inst, buffer, size, reserved); }
        public int ISELoadUserModel(string path, ref int handle, byte* userId, IntPtr reserved) { return Fn<LoadUserModelFn>("ISELoadUserModel")(path, ref handle, userId, reserved); }
        public int ISEBindUserModel(IntPtr inst, int handle, int flag) { return Fn<BindUserModelFn>("ISEBindUserModel")(inst, handle, flag); }
        public int ISEUnloadUserModel(int handle) { return Fn<UnloadUserModelFn>("ISEUnloadUserModel")(handle); }
        public int ISESaveUserModel(IntPtr inst, string path, byte* userId) { return Fn<SaveUserModelFn>("ISESaveUserModel")(inst, path, userId); }

        private T Fn<T>(string name) where T : class
        {
            // The export is resolved again on each call; a missing export throws
            // EntryPointNotFoundException with its name instead of yielding a null pointer.
            IntPtr proc = IsWindows ? GetProcAddress(module, name) : dlsym(module, name);
            if (proc == IntPtr.Zero)
            {
                throw new EntryPointNotFoundException(name);
            }
            return Marshal.GetDelegateForFunctionPointer(proc, typeof(T)) as T;
        }

        /// <summary>
        /// Only Win32NT counts as Windows; every other platform goes through libdl.
        /// </summary>
        private static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        /// <summary>
        /// CharSet.Unicode makes the runtime call the wide-character LoadLibraryW, so non-ASCII
        /// paths pass intact; GetProcAddress takes export names as ANSI.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string path);

        [DllImport("kernel32", CharSet = CharSet.Ansi)]
        private static extern IntPtr GetProcAddress(IntPtr module, string name);

        [DllImport("libdl.so.2")]
        private static extern IntPtr dlopen(string path, int flags);

        [DllImport("libdl.so.2")]
        private static extern IntPtr dlsym(IntPtr module, string name);
    }
}
