/*
 * Queues copies of incoming audio byte chunks and hands them to an NAudio playback pipeline
 * through IWaveProvider.Read, filling with zero bytes when nothing is queued. AddSamples copies
 * the caller's bytes into a fresh array and enqueues it. Read drains the head chunk, tracks how
 * far it got through AudioBuffer.Position, and dequeues a chunk only once all its bytes are
 * copied. The queue is the only shared state, and each Enqueue, Peek and Dequeue is done inside a
 * lock on it.
 */
using NAudio.Dsp;
using NAudio.Wave;
using System;
using System.Collections.Generic;

namespace EBookLib.NAudioPlayer
{
    class AudioBufferProvider : IWaveProvider
    {
        private readonly WaveFormat _waveFormat;
        /// <summary>
        /// FIFO of pending chunks shared between the caller of AddSamples and the caller of Read,
        /// which is why every queue operation below takes lock(_audioBufferQueue).
        /// </summary>
        private readonly Queue<AudioBuffer> _audioBufferQueue;

        /// <summary>
        /// Creates a new AudioBufferProvider
        /// </summary>
        /// <param name="format">WaveFormat</param>
        public AudioBufferProvider(WaveFormat format)
        {
            _waveFormat = format;
            _audioBufferQueue = new Queue<AudioBuffer>();
        }

        /// <summary>
        /// buffers count
        /// </summary>
        public int BuffersCount
        {
            get
            {
                // Counts chunks not yet fully read, so a partly consumed head chunk still counts
                // as one.
                return _audioBufferQueue.Count;
            }
        }

        public WaveFormat WaveFormat
        {
            get
            {
                return _waveFormat;
            }
        }

        public void AddSamples(byte[] buffer,int offset, int count)
        {
            // Copying keeps the queued data intact even if the caller reuses buffer afterwards. A
            // count of zero enqueues an empty chunk, which Read later dequeues without copying
            // anything.
            byte[] newBuffer = new byte[count];

            Buffer.BlockCopy(buffer, offset, newBuffer, 0, count);
            
            lock (_audioBufferQueue)
            {
                _audioBufferQueue.Enqueue(new AudioBuffer(newBuffer));
            }
        }

        /// <summary>
        /// read buffer
        /// </summary>
        /// <param name="buffer">buffer</param>
        /// <param name="offset">offset</param>
        /// <param name="count">Bytes required</param>
        /// <returns></returns>
        public int Read(byte[] buffer, int offset, int count)
        {
            int totalBytesWritenToDestinationBuffer = 0;

            // The loop always fills exactly count bytes: queued data first, then zeros once the
            // queue is empty, so the caller never sees a short read. Example: count 1000 with one
            // queued 600-byte chunk copies 600 bytes and dequeues it, then the next pass finds no
            // chunk and writes 400 zeros, returning 1000. A count of zero or less skips the loop
            // and returns 0.
            while (totalBytesWritenToDestinationBuffer < count)
            {
                int bytesStillToCopy = count - totalBytesWritenToDestinationBuffer;

                AudioBuffer   currentAudioBuffer = null;

                lock (_audioBufferQueue)
                {
                    if (_audioBufferQueue.Count > 0)
                    {
                        // Peek rather than Dequeue keeps the chunk queued until all of it is
                        // consumed, so the next Read resumes at its Position.
                        currentAudioBuffer = _audioBufferQueue.Peek();
                    }
                }

                if (currentAudioBuffer == null)
                {//音频数据源没有音频数据 补0（静音）
                    // Fills the rest of the request in one pass, which also ends the loop.
                    for (int i = 0; i < bytesStillToCopy; i++)
                    {
                        buffer[offset + i] = 0;
                    }
                    totalBytesWritenToDestinationBuffer += bytesStillToCopy;
                }
                else
                {
                    //当前音频buffer剩余数据的byte数
                    int availableSamplesInCurrentBuffer = currentAudioBuffer.Buffer.Length -  currentAudioBuffer.Position;
                    // The head chunk runs out within this request, so its remainder is copied, it
                    // is removed, and the loop moves on to the next chunk.
                    if (availableSamplesInCurrentBuffer <= bytesStillToCopy)
                    {//剩余数据小于等于请求读取的数据数量

                        Buffer.BlockCopy(currentAudioBuffer.Buffer, currentAudioBuffer.Position, buffer, offset+ totalBytesWritenToDestinationBuffer, availableSamplesInCurrentBuffer); 

                        totalBytesWritenToDestinationBuffer += availableSamplesInCurrentBuffer;

                        lock (_audioBufferQueue)
                        {
                            _audioBufferQueue.Dequeue();
                        }
                    }
                    else
                    {//剩余数据大于请求读取的数据数量
                        
                        // The chunk holds more than is still needed, so only the needed part is
                        // copied and Position advances. Example: a 600-byte chunk at Position 100
                        // with 300 bytes wanted copies bytes 100–399 and leaves Position at 400.
                        Buffer.BlockCopy(currentAudioBuffer.Buffer, currentAudioBuffer.Position, buffer, offset + totalBytesWritenToDestinationBuffer, bytesStillToCopy);

                        //修改buffer的位移值
                        currentAudioBuffer.Position += bytesStillToCopy;
                        totalBytesWritenToDestinationBuffer += bytesStillToCopy;
                    }
                }
            }
            
            return totalBytesWritenToDestinationBuffer;
        }
    }

    /// <summary>
    /// 最后的Position代表这个buffer是否已经被读取完。
    /// </summary>
    class AudioBuffer
    {
        public Byte[] Buffer { get; private set; }
        /// <summary>
        /// Offset of the next unread byte. Buffer.Length - Position is what remains, and the chunk
        /// is dequeued once that reaches zero.
        /// </summary>
        public Int32 Position { get; set; }

        public AudioBuffer(Byte[] newBuffer)
        {
            Buffer = newBuffer;
            Position = 0;
        }
    }
}
