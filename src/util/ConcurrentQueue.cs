/*
 * Queue in which every operation holds the same lock, so single calls from different threads do
 * not interleave. A sequence of calls, such as Count then Dequeue, is not atomic. Peek and Dequeue
 * on an empty queue throw InvalidOperationException, as Queue does.
 */
using System;
using System.Collections.Generic;

namespace util {
	class ConcurrentQueue<T> {
		private Queue<T> queue;
		private readonly object syncLock = new object();

		public ConcurrentQueue() {
			queue = new Queue<T>();
		}

		public int Count {
			get {
				lock ( syncLock )
				{
					return queue.Count;
				}

			}
		}

		public T Peek() {
			lock ( syncLock )
			{
				return queue.Peek();
			}
		}

		public void Enqueue(T obj) {
			lock ( syncLock )
			{
				queue.Enqueue(obj);
			}
		}

		public T Dequeue() {
			lock ( syncLock )
			{
				return queue.Dequeue();
			}
		}

		public void Clear() {
			lock ( syncLock )
			{
				queue.Clear();
			}
		}

		/// <summary>
		/// Returns a snapshot in dequeue order; an empty queue gives a zero-length array.
		/// </summary>
		public T[] CopyToArray(){
			lock ( syncLock ) {
				if( queue.Count == 0 ){
					return new T[0];
				}
				
				T[] array = new T[queue.Count];
				queue.CopyTo( array, 0 );
				
				return array;
			}
		}

		/// <summary>
		/// A null source gives an empty queue; otherwise items are enqueued in the order they are
		/// enumerated.
		/// </summary>
		public static ConcurrentQueue<T> InitFromArray( IEnumerable<T> initValues ){
			ConcurrentQueue<T> tsQueue = new ConcurrentQueue<T>();
			
			if( initValues == null ){
				return tsQueue;
			}
			
			foreach( T obj in initValues )
				tsQueue.Enqueue( obj );
			
			return tsQueue;
		}
	}
}
