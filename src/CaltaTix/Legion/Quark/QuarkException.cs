using System;

namespace CaltaTix.Legion.Quark
{
    /// <summary>
    /// Исключение по сети
    /// </summary>
    public class QuarkException : Exception
    {
        /// <summary>
        /// Создать экземпляр исключения
        /// </summary>
        /// <param name="message">Сообщение - описание ошибки</param>
        public QuarkException(string message)
            : base(message)
        {
        }
    }
}
