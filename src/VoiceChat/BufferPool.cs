/*
 * Recycles fixed-length arrays. Get hands back a returned array in FIFO order or allocates a new
 * one of the configured size, and Return queues any non-null array without clearing it or checking
 * its size.
 */
using System.Collections.Generic;

namespace VoiceChat
{
    public class BufferPool<T>
    {
        private int bufferSize;
        private Queue<T[]> queue = new Queue<T[]>();

        public BufferPool(int bufferSize)
        {
            this.bufferSize = bufferSize;
        }

        public T[] Get()
        {
            if (queue.Count > 0)
            {
                return queue.Dequeue();
            }

            return Create();
        }

        public void Return(T[] buffer)
        {
            if (buffer != null)
            {
                queue.Enqueue(buffer);
            }
        }

        private T[] Create()
        {
            return new T[bufferSize];
        }
    }
}
