using System;
using System.IO;
using System.Net;
using System.Text;
using System.Net.Sockets;
using System.Security.Cryptography;
using CaltaTix.Legion.Network;
using UnityEngine;
using Chaos.NaCl;

namespace CaltaTix.Legion.Quark
{
    /// <summary>
    /// Client for subscribing Quark's versions
    /// </summary>
    public class QuarkClient : IDisposable
    {
        #region Events
        /// <summary>
        /// Raises when new message is arrived
        /// Сообщение: {json}
        /// </summary>
        public event Action<string> OnNewMessage;

        /// <summary>
        /// Raises when socket exception is occured
        /// </summary>
        public event Action<string> OnError;

        /// <summary>
        /// Raises when on successfull connection is accepted from server.
        /// </summary>
        public event Action OnConnectionOpened;
        /// <summary>
        /// Raises when connection was closed.
        /// </summary>
        public event Action OnConnectionClosed;

        #endregion
        #region Properties
        
        /// <summary>
        /// Size of incomming tlepathy messages
        /// </summary>
        public static long BytesIn { get; private set; }
        /// <summary>
        /// Size of outcomming tlepathy messages
        /// </summary>
        public static long BytesOut { get; private set; }
		
        /// <summary>
        /// Is client connected and wait for data
        /// </summary>
        public bool IsConnected
        {
            // Reports only the socket's own state after the last operation, so a peer that
            // vanished silently can still read as connected until a send or receive fails.
            get { return _client != null && _client.Connected; }
        }
        
        #endregion
        #region All fields

        private string _host;
		private int _port;
		private Socket _client;
		private MessageBuffer _reader;
		private string _receivedText = String.Empty;
		private Encoding _encoding = Encoding.UTF8;
	    /// <summary>
	    /// Defaults to 32 zero bytes until SetCryptoKey replaces it; the reader created in Connect
	    /// receives whatever key is current at that moment.
	    /// </summary>
	    private byte[] _cryptoKey = new byte[32];
        /// <summary>
        /// Shared across sends and refilled with fresh random bytes before every encryption, so
        /// each message uses its own nonce.
        /// </summary>
        private byte[] _nonce = new byte[24];

	    /// <summary>
	    /// Reused buffer for the 5-byte header: 4 bytes of little-endian payload length followed by
	    /// 1 flag byte.
	    /// </summary>
	    private byte[] _headerBytes = new byte[5];

        #endregion
        #region Constructors
        // Заголовок сообщения из 5 байтов: 4 байта - это длина сообщения, а последний байт - это флаг типа сообщения

        /// <summary>
        /// Создать экземпляр клиента, только создает, для соединения нужно вызвать Client.Connect(host,port)
        /// </summary>
        public QuarkClient()
        {
        }
        
        #endregion
        #region API
		
		public void Connect(string host, int port)
		{
			_host = host;
			_port = port;
			
			// Calling Connect while already connected leaves the socket alone and reports an
			// error, but host and port have already been overwritten.
			if (IsConnected == false)
			{
                try
                {
					_client = ConnectSocket(_host, _port);
                    // 65535 bytes.
                    _client.ReceiveBufferSize = UInt16.MaxValue;

					_reader = new MessageBuffer(_client, _encoding);
                    _reader.CryptoKey = _cryptoKey;
                    
					if (OnConnectionOpened != null) OnConnectionOpened();
                }
                catch (Exception ex)
                {
					// Raised without a null check, so a failed connect with no OnError subscriber
					// throws a NullReferenceException instead of a QuarkException.
					OnError("Fail connect to server: " + ex.Message);
                }
			}
			else
			{
				SendError("Server is already connected");
			}
		}

        private static Socket ConnectSocket(string server, int port)
        {
            // Accepts only a literal IP address; a host name makes IPAddress.Parse throw, which
            // Connect reports as a connect failure.
            var ipe = new IPEndPoint(IPAddress.Parse(server), port);
            var socket =
                new Socket(ipe.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

            // Blocking connect, so Connect stalls the calling thread until the TCP handshake
            // completes or fails.
            socket.Connect(ipe);
            return socket;
        }
		
		/// <summary>
		/// Meant to be polled repeatedly; each call hands at most one decrypted message to the
		/// caller.
		/// </summary>
		public void IterateRead()
		{
            if (!IsConnected) { return; }


            try
            {
                _reader.IterateEncryptedReader();
            }
            catch (Exception ex)
            {
                // Close calls Dispose, which nulls _reader, so the reader must be reset before
                // Close runs.
                _reader.Reset();

                Close();
                OnError("Unexpected error: " + ex.GetType() + " " + ex.Message);
            }

            // Re-checks _reader because the catch above may have closed the client and cleared it.
            if (_reader != null && _reader.HasDecryptedMessages())
            {
                var message = _reader.DequeueDecryptedMessage();
                BytesIn += _encoding.GetByteCount(message);
                
            //pong
                if (message.Length == 1)
                {
                    Send(message, false);
                }
                else
                {
                    OnNewMessage(message);
                }
            }
            // Runs after every poll, so a dropped socket is closed and reported on the next
            // iteration.
            CheckConnection();
		}

        public void IterateWrite()
        {
        }

        public void SendSpeedTick()
        {
            if (!IsConnected) return;
            // Sends a bare header with zero length and no payload.
            var header = new Header(2);

            _client.Send(GetMessageHeaderBytes(0, header), 0, 5, SocketFlags.None);
        }

        #endregion

        #region Internal

        private void CheckConnection()
        {
            if (!IsConnected == true)
            {
                Close();
                SendError("Server is not connected");
            }
        }

        public void Send(string message)
        {
            Send(message, true);
        }

        /// <summary>
        /// Send message to server
        /// </summary>
        /// <param name="message"></param>
        public void Send(string message, bool encrypted)
        {
            // Reports a dropped connection; the write below is skipped when disconnected.
            CheckConnection();
            if (!IsConnected) return;

            // А потом отправляем
            try
            {
                WriteToSocket(message, encrypted);
            }
            catch (SocketException ex)
            {
                OnError("Socket: " + ex.Message);
            }
        }

        /// <summary>
        /// Отправка иформации на сервер 
        /// </summary>
        /// <param name="message">Сообщение</param>
        /// <param name="encrypted">Зашифровано ли сообщение</param>
        private void WriteToSocket(string message, bool encrypted)
        {
            Header header;
            header = new Header {IsEncrypted = encrypted};
            
            // Получаем биты нашего сообщения
            byte[] bytes = _encoding.GetBytes(message);

            if (encrypted)
            {
                // Криптографтруем его

                // Сначала рандомим нонс
                var rand = new RNGCryptoServiceProvider();
                // Must be refreshed before every Encrypt: reusing a nonce with the same key breaks
                // XSalsa20-Poly1305.
                rand.GetBytes(_nonce);

                // Зашифровываем через приватный ключ и сгенерируемый нонс
                bytes = XSalsa20Poly1305.Encrypt(bytes, _cryptoKey, _nonce);

                // Тот кто будет расшифровывать на той стороне не будет знать нонса
                // Поэтому мы добавляем его перед сообщением
                var newBytes = new byte[bytes.Length + _nonce.Length];

                // переносим нонс
                for (int i = 0; i < _nonce.Length; i++)
                {
                    newBytes[i] = _nonce[i];
                }

                // переносим байты зашифрованного сообщения
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Wire layout of an encrypted payload: 24-byte nonce, then the ciphertext with
                    // its 16-byte tag. A 10-byte text goes out as 50 bytes plus the 5-byte header.
                    newBytes[i + _nonce.Length] = bytes[i];
                }

                bytes = newBytes;
            }
            // Counted before the send, so bytes that then fail to send are still included.
            BytesOut += bytes.Length + 5;
            // Получаем размер сообщения
            int length = bytes.Length;
            
            try
            {
                // Header and body go out as two separate Send calls on the same socket;
                // interleaving sends from several threads would mix frames.
                _client.Send(GetMessageHeaderBytes(length, header), 0, 5, SocketFlags.None);
                _client.Send(bytes, 0, length, SocketFlags.None);
            }
            catch (IOException e)
            {
                SendError("Server is not connected - " + e.Message);
            }
        }

        /// <summary>
        /// Get Header bytes
        /// </summary>
        /// <param name="length"></param>
        /// <param name="header"></param>
        /// <returns></returns>
        private byte[] GetMessageHeaderBytes(int length, Header header)
        {
            // Example: length 300 gives header bytes 2C 01 00 00 followed by the flag byte.
            var uLength = (uint)length;

			// не выделять новый массив на каждый пакет
			_headerBytes[3] = (byte)(uLength >> 24);
			_headerBytes[2] = (byte)(uLength >> 16);
			_headerBytes[1] = (byte)(uLength >> 8);
			_headerBytes[0] = (byte)uLength;
			_headerBytes[4] = header.HeaderByte;

            // Returns the shared buffer, so the caller must send it before the next header is
            // built.
            return _headerBytes;
        }
        
        /// <summary>
        /// Disconnect from host.
        /// </summary>
        public void Disconnect()
        {
            if (IsConnected == true)
			{
				Close();
            }
			else
			{
				SendError("Server is not connected");
			}
        }

        /// <summary>
        /// Обработка ошибок
        /// </summary>
        /// <param name="msg"></param>
        private void SendError(string msg)
        {
            if (OnError != null)
            {
                OnError(msg);
			}
            else
            {
                // With no OnError subscriber, errors surface as exceptions on the calling thread.
                throw new QuarkException(msg);
            }
        }

		
		private void Close()
		{
			if (IsConnected == true)
			{
                try
                {
                    // The asynchronous disconnect is started, but Dispose in the finally block
                    // closes the socket right away without waiting for it to finish.
                    _client.DisconnectAsync(new SocketAsyncEventArgs());
                }
                catch (System.NotSupportedException)
                {
                    Debug.LogWarning("Unable to disconnect async. Disconnecting sychronouosly.");
                    _client.Disconnect(false);
                }
				finally
				{
                    Dispose();
                    // Raised only when the client was still connected; closing an already dropped
                    // socket raises nothing.
                    if (OnConnectionClosed != null) OnConnectionClosed();
                }
			}
        }

        public void SetCryptoKey(byte[] cryptoKey)
        {
            if (cryptoKey == null) throw new ArgumentNullException("crypto key");
            // XSalsa20Poly1305 requires a 32-byte key.
            if (cryptoKey.Length != 32) throw new InvalidOperationException("Crypto key must have length = 32, but has " + cryptoKey.Length);

            // Stores the caller's array without copying, so later changes to it change the key in
            // use.
            _cryptoKey = cryptoKey;

            if (_reader != null)
            {
                // Keeps an open connection's reader in step with the new key for incoming
                // messages.
                _reader.CryptoKey = cryptoKey;
            }
        }

		public void Dispose()
		{
            if (_client != null) _client.Close();
            _client = null;
            _reader = null;
		}
		
		#endregion

        private struct Message
        {
            public string Text;
            public bool IsEncrypted;
        }
    }
}
