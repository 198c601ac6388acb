/*
 * Carries one evaluation request: the evaluator's options, the paper bytes and the full path of
 * the recording.
 */
using System;
using Evaluater;

namespace MelroFen.EngineService.Interface
{
    /// <summary>
    /// 评测引擎的输入参数
    /// </summary>
    [Serializable]
    public class EvalParam
    {
        public EvalOptions EvalOptions
        {
            get;
            set;
        }
        private byte[] paper ;

        public byte[] Paper
        {
            get { return paper; }
            set
            {
                // The setter stores nothing itself; FillBomBuffer decides whether the given array
                // is kept or copied.
                this.FillBomBuffer(value);
            }
        }

        /// <summary>
        /// Makes sure the stored paper starts with the UTF-8 byte order mark EF BB BF. A 10-byte
        /// array that already starts with it is kept as is. A 10-byte array without it becomes a
        /// new 13-byte array: the mark followed by the original bytes. Fewer than 3 bytes throws
        /// ArgumentException.
        /// </summary>
        void FillBomBuffer(byte[] buffer)
        {
            if (buffer.Length <3)
            {
                throw new ArgumentException("试卷buffer不正确!");
            }

            byte b1 = buffer[0];
            byte b2 = buffer[1];
            byte b3 = buffer[2];

            if ((b1 == 0xef) && (b2 == 0xbb) && (b3 == 0xbf))
            {
                this.paper = buffer;
                return;
            }
            this.paper = new byte[buffer.Length + 3];
            this.paper[0] = 0xef;
            this.paper[1] = 0xbb;
            this.paper[2] = 0xbf;
           
            Buffer.BlockCopy(buffer, 0, this.paper, 3, buffer.Length);
        }

        /// <summary>
        /// 录音文件全路径
        /// </summary>
        public String RecordFile
        {
            get;
            set;
        }
    }
}
