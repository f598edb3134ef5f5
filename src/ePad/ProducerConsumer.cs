/*
 * Passes byte arrays between threads in first-in, first-out order; Produce and Consume share one
 * lock, and Consume blocks until Produce has queued an item.
 */
using System.Collections.Generic;

namespace Garvoria.ePad
{
    public class ProducerConsumer
    {
        private readonly object listLock = new object();

        private Queue<byte[]> queue = new Queue<byte[]>();

        public void Produce(byte[] o)
        {
            lock (listLock)
            {
                queue.Enqueue(o);
                // Wakes one thread waiting in Consume so it rechecks the queue.
                System.Threading.Monitor.Pulse(listLock);
            }
        }

        public byte[] Consume()
        {
            byte[] item;

            lock (listLock)
            {
                while (queue.Count == 0) System.Threading.Monitor.Wait(listLock);
				
                item = queue.Dequeue();
            }
			return item;
        }
		
		public int Count()
		{
			int cnt;
			
			lock (listLock)
			{
				cnt = queue.Count;
			}
			return cnt;
		}
    }


}
