/*
 * Reads length-prefixed frames from a socket, decrypts them when flagged, and queues the decoded
 * text. Incoming bytes collect in a fixed 65535-byte buffer until a whole frame is present. The
 * frame body is then cut out, passed through XSalsa20-Poly1305 when the flag byte says it is
 * encrypted, and decoded into a string. Callers poll IterateEncryptedReader repeatedly, then drain
 * results through HasDecryptedMessages and DequeueDecryptedMessage.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using Chaos.NaCl;
using UnityEngine;

namespace CaltaTix.Legion.Quark
{
	public class MessageBuffer
	{
		/// <summary>
		/// A header is a four-byte payload length followed by one flag byte, and the length does
		/// not count these five bytes.
		/// </summary>
		private const int HEADER_LENGTH = 5;
		private const ushort MAX_BUFFER_SIZE = 65535;

		private Socket _client;
		private byte[] _incomingBuffer = new byte[MAX_BUFFER_SIZE];
		private int _currentBufferEnd = 0;
		private char[] _charBuffer = new char[MAX_BUFFER_SIZE];
		private uint _expectedMessageLength = 0;
		private Header _flagsHeader;
		private Decoder _stringDecoder;
		private Queue<string> _messageQueue;
		private byte[] _nonce = new byte[24];

		public byte[] CryptoKey { get; set; }

		public MessageBuffer(Socket client, Encoding textEncoding) {
			_client = client;
			_messageQueue = new Queue<string>();
			_stringDecoder = textEncoding.GetDecoder();
		}

		/// <summary>
		/// Each call receives whatever bytes are available, parses the header once five bytes are
		/// buffered, and extracts at most one complete message. Further complete frames wait for
		/// later calls.
		/// </summary>
		public void IterateEncryptedReader() {
			var available = _client.Available;
			if (available > 0) {
				if (_currentBufferEnd + available > _incomingBuffer.Length) {
					throw new InvalidOperationException("Incoming buffer overflow.");
				}
				_currentBufferEnd += _client.Receive(_incomingBuffer, _currentBufferEnd, available, SocketFlags.None);
			}

			if (_expectedMessageLength == 0 && _currentBufferEnd >= HEADER_LENGTH) {
				// BitConverter uses the machine's byte order, which is little-endian on typical
				// hardware.
				_expectedMessageLength = BitConverter.ToUInt32(_incomingBuffer, 0);
				_flagsHeader = new Header(_incomingBuffer[4]);
				if (_expectedMessageLength > MAX_BUFFER_SIZE) {
					throw new InvalidOperationException("Incoming message is more than 64 kb");
				}
			}
			// For example, a length of 10 needs 15 buffered bytes. With 20 buffered, bytes 5 to 14
			// become the message and the remaining 5 bytes shift to the front.
			if (_currentBufferEnd >= _expectedMessageLength + HEADER_LENGTH && _expectedMessageLength > 0) {
				var messageBytes = GetMessageAndsShiftBuffer();
				DecryptAndEnqueueMessage(messageBytes);
				_expectedMessageLength = 0;
			}
		}

		private byte[] GetMessageAndsShiftBuffer() {
			var messageBytes = new byte[_expectedMessageLength];
			var endIndex = (int)_expectedMessageLength + HEADER_LENGTH;
			var unhandledLength = _currentBufferEnd - endIndex;
			Array.Copy(_incomingBuffer, HEADER_LENGTH, messageBytes, 0, _expectedMessageLength);
			Array.Copy(_incomingBuffer, endIndex, _incomingBuffer, 0, unhandledLength);
			_currentBufferEnd = unhandledLength;
			return messageBytes;
		}

		private void DecryptAndEnqueueMessage(byte[] bytes) {
			if (_flagsHeader.IsEncrypted) {
				try {
					bytes = TryDecrypt(bytes);
				}
				finally {
					_expectedMessageLength = 0;
				}
			}
			// The decoder is kept across messages, so an incomplete trailing multibyte sequence
			// carries into the next decode.
			var length = _stringDecoder.GetChars(bytes, 0, bytes.Length, _charBuffer, 0);
			_messageQueue.Enqueue(new string(_charBuffer, 0, length));
		}

		private byte[] TryDecrypt(byte[] encryptedBytes) {
			if (CryptoKey.Length < 32) {
				throw new FormatException("Length of key must be 32");
			}

			// An encrypted body is a 24-byte nonce followed by the ciphertext and its
			// authentication tag.
			var encryptedBytesMinusNonce = new byte[encryptedBytes.Length - 24];
			for (int i = 0; i < _nonce.Length; _nonce[i] = encryptedBytes[i], i++) ;
			for (int i = 0; i < encryptedBytesMinusNonce.Length; encryptedBytesMinusNonce[i] = encryptedBytes[i + 24], i++) ;

			// A null result means authentication failed. The ciphertext and nonce are then logged
			// as byte values in chunks of about 200 characters before throwing.
			var bytes = XSalsa20Poly1305.TryDecrypt(encryptedBytesMinusNonce, CryptoKey, _nonce);
			if (bytes == null) {
				string debugMessage2 = string.Empty;
				for(int i = 0; i < encryptedBytesMinusNonce.Length; i++)
				{
					debugMessage2 += encryptedBytesMinusNonce[i] + " ";
					if(debugMessage2.Length > 200)
					{
						Debug.LogError("encryptedBytesMinusNonce: " + debugMessage2);
						debugMessage2 = string.Empty;
					}
				}
				Debug.LogError("encryptedBytesMinusNonce: " + debugMessage2);

				string debugMessage4 = string.Empty;
				for (int i = 0; i < _nonce.Length; i++)
				{
					debugMessage4 += _nonce[i] + " ";
					if (debugMessage4.Length > 200)
					{
						Debug.LogError("_nonce: " + debugMessage4);
						debugMessage4 = string.Empty;
					}
				}
				Debug.LogError("_nonce: " + debugMessage4);

				throw new FormatException("Decryption failed");
			}
			return bytes;
		}

		public bool HasDecryptedMessages() {
			return _messageQueue.Count > 0;
		}

		public string DequeueDecryptedMessage() {
			if (_messageQueue.Count > 0) {
				return _messageQueue.Dequeue();
			}
			throw new InvalidOperationException("No messages available");
		}

		/// <summary>
		/// Discards buffered bytes and any parsed header but leaves already queued messages in
		/// place.
		/// </summary>
		public void Reset() {
			_currentBufferEnd = 0;
			_expectedMessageLength = 0;
		}
	}
}
