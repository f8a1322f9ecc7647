using System;
using System.Collections.Generic;

namespace CaltaTix.Legion.Quark
{
	/// <summary>
	/// Keeps stacks of free buffers keyed by their power-of-two length, plus the set handed out, so
	/// one buffer is never lent twice.
	/// </summary>
	public class ByteBufferPool
	{
		private Dictionary<int, Stack<ByteBuffer>> _bufferPool;
		private HashSet<ByteBuffer> _allocatedBuffers;
		
		public ByteBufferPool()
		{
			_bufferPool = new Dictionary<int, Stack<ByteBuffer>>();
			_allocatedBuffers = new HashSet<ByteBuffer>();
			
			// preallocate some buffers of commonly used sizes
			CreateBufferStack(1024,10);
			CreateBufferStack(2048,10);
			CreateBufferStack(4096,10);
			CreateBufferStack(8192,10);
			CreateBufferStack(16384,10);
		}
		
		public ByteBuffer Allocate(int minLength)
		{
			// Requests are rounded up, for example 1500 becomes 2048 and 3000 becomes 4096.
			int bufferLength = GetCorrespondingPowerOfTwo(minLength);
			
			// Unseen sizes get a new stack of ten buffers on first use.
			if(!_bufferPool.ContainsKey(bufferLength))
				CreateBufferStack(bufferLength,10);
				
			// берем стек сообветствующего размера
			var stack = _bufferPool[bufferLength];
			// An empty stack grows by one buffer instead of failing.
			if(stack.Count == 0) // если на складе пусто
			{
				// то создаем новый буфер нужного размера
				var newBuffer = new ByteBuffer(bufferLength);
				stack.Push(newBuffer);
			}
			var result = stack.Pop();
			if (_allocatedBuffers.Contains(result))
				throw new InvalidOperationException("This buffer is already allocated. How that might happen?");
			
			_allocatedBuffers.Add(result);
			return result;
		}

		// создает стек соответствущей длины с указанным числом объектов внутри
		private void CreateBufferStack(int bufferLength, int stackLength)
		{
			if(_bufferPool.ContainsKey(bufferLength))
				throw new InvalidOperationException(Utilities.Format("Stack of {0}-byte buffers already exists.", bufferLength));
			
			var stack = new Stack<ByteBuffer>(stackLength);
			_bufferPool.Add(bufferLength, stack);
			for (int i = 0; i < stackLength; i++)
			{
				var buffer = new ByteBuffer(bufferLength);
				stack.Push(buffer);
			}
		}

		// нахожит bufferLength для (minLength), т.е. число кратное двум большее или равное требуемой длине
		private int GetCorrespondingPowerOfTwo(int val)
		{
			if(IsPowerOfTwo(val)) // если уже 2^х
				return val; // то возвращаем ее
				
			// Starting at 2 means a request of 0 or less returns 2; values above 2^30 overflow the
			// shift and never end the loop.
			int result = 2;
			while(result < val)
				result <<= 1; // ищем следующую 2^х, которая больше
				
			return result;
		}
		
		private bool IsPowerOfTwo(int x)
		{
		  return (x != 0) && ((x & (x - 1)) == 0);
		}

		// освободить буфер
		public void Unallocate(ByteBuffer buffer)
		{
			if (!_allocatedBuffers.Contains(buffer))
				throw new InvalidOperationException("This buffer was not allocated from current pool.");
			
			int id = buffer.BufferSize;
			// выкидываем выделенный буфер в соответствующий стек
			buffer.MessageEnd = 0;
			_allocatedBuffers.Remove(buffer);
			// The stack is found by the buffer's own size, which always has one since it came from
			// Allocate.
			_bufferPool[id].Push(buffer);
		}
	}
}
