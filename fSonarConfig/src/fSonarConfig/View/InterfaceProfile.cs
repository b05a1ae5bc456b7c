using Fenbelix.Sensor;
using System;
using System.Reflection;

namespace fSonarConfig.View
{
    /// <summary>
    /// Представляет структуру с информацией о сетевом адаптере.
    /// </summary>
    [Serializable]
    [Obfuscation(Exclude = true)]
    public class InterfaceProfile
    {
        /// <summary>
        /// Интерфейс отслеживается
        /// </summary>
        public bool Checked { get; set; }
        /// <summary>
        /// Имя
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Физический адрес
        /// </summary>
        public string PhysicalAddress { get; set; }
        /// <summary>
        /// Адрес IPv4 протокола
        /// </summary>
        public string IPv4 { get; set; }
        /// <summary>
        /// Адрес IPv6 протокола
        /// </summary>
        public string IPv6 { get; set; }
        /// <summary>
        /// Настройки интерфейса
        /// </summary>
        public InterfaceSettings InterfaceSettings { get; set; }


        /// <summary>
        /// Получет/устанавливает индекс интерфейса в системе
        /// </summary>
        public int Index { get; set; }
    }
}
