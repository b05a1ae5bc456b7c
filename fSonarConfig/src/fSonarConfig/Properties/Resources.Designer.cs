namespace fSonarConfig.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, используемого этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("fSonarConfig.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AboutTitle {
            get {
                return ResourceManager.GetString("AboutTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Версия: .
        /// </summary>
        internal static string AboutVersion {
            get {
                return ResourceManager.GetString("AboutVersion", resourceCulture);
            }
        }
        
        internal static string AggregationSchemeASDescription {
            get {
                return ResourceManager.GetString("AggregationSchemeASDescription", resourceCulture);
            }
        }
        
        internal static string AggregationSchemeASToSDescription {
            get {
                return ResourceManager.GetString("AggregationSchemeASToSDescription", resourceCulture);
            }
        }
        
        internal static string AggregationSchemeCustomDescription {
            get {
                return ResourceManager.GetString("AggregationSchemeCustomDescription", resourceCulture);
            }
        }
        
        internal static string AggregationSchemeDestinationPrefixDescription {
            get {
                return ResourceManager.GetString("AggregationSchemeDestinationPrefixDescription", resourceCulture);
            }
        }
        
        internal static string AggregationSchemeDestinationPrefixToSDescription {
            get {
                return ResourceManager.GetString("AggregationSchemeDestinationPrefixToSDescription", resourceCulture);
            }
        }
        
        internal static string AggregationSchemePrefixDescription {
            get {
                return ResourceManager.GetString("AggregationSchemePrefixDescription", resourceCulture);
            }
        }
        
        internal static string AggregationSchemePrefixPortDescription {
            get {
                return ResourceManager.GetString("AggregationSchemePrefixPortDescription", resourceCulture);
            }
        }
        
        internal static string AggregationSchemePrefixToSDescription {
            get {
                return ResourceManager.GetString("AggregationSchemePrefixToSDescription", resourceCulture);
            }
        }
        
        internal static string AggregationSchemeProtocolPortDescription {
            get {
                return ResourceManager.GetString("AggregationSchemeProtocolPortDescription", resourceCulture);
            }
        }
        
        internal static string AggregationSchemeProtocolPortToSDescription {
            get {
                return ResourceManager.GetString("AggregationSchemeProtocolPortToSDescription", resourceCulture);
            }
        }
        
        internal static string AggregationSchemeSourcePrefixDescription {
            get {
                return ResourceManager.GetString("AggregationSchemeSourcePrefixDescription", resourceCulture);
            }
        }
        
        internal static string AggregationSchemeSourcePrefixToSDescription {
            get {
                return ResourceManager.GetString("AggregationSchemeSourcePrefixToSDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной уведомление.
        /// </summary>
        internal static string alert {
            get {
                return ResourceManager.GetString("alert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap arrow {
            get {
                object obj = ResourceManager.GetObject("arrow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap arrow_180 {
            get {
                object obj = ResourceManager.GetObject("arrow_180", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Одно из отмеченных вами правил отменяет это действие, потому что также завершает работу системы. Вы можете сделать это, только удалив правило. Отметьте правила, которые вы хотите, чтобы не завершал систему, или выберите другое действие:.
        /// </summary>
        internal static string CANNOTMOVE {
            get {
                return ResourceManager.GetString("CANNOTMOVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Сохранить правила, отмеченные для отключения или завершить работу системы в список правил отключено?.
        /// </summary>
        internal static string CANNOTSAVE {
            get {
                return ResourceManager.GetString("CANNOTSAVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Предупреждать.
        /// </summary>
        internal static string DAMAGE {
            get {
                return ResourceManager.GetString("DAMAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Ошибка.
        /// </summary>
        internal static string ERROR {
            get {
                return ResourceManager.GetString("ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной fonline.
        /// </summary>
        internal static string eventsource {
            get {
                return ResourceManager.GetString("eventsource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Необходимо заполнить поле владелец.
        /// </summary>
        internal static string FILLOWNER {
            get {
                return ResourceManager.GetString("FILLOWNER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Меняет фильтр в строке..
        /// </summary>
        internal static string FilterRow {
            get {
                return ResourceManager.GetString("FilterRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Готов запустить.
        /// </summary>
        internal static string FINISH {
            get {
                return ResourceManager.GetString("FINISH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Недопустимый ключ активации. .
        /// </summary>
        internal static string INVALID {
            get {
                return ResourceManager.GetString("INVALID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Изменение фильтра по всем правилам..
        /// </summary>
        internal static string KEYFILTER {
            get {
                return ResourceManager.GetString("KEYFILTER", resourceCulture);
            }
        }
        
        internal static string NetFlowFileTemplate {
            get {
                return ResourceManager.GetString("NetFlowFileTemplate", resourceCulture);
            }
        }
        
        internal static string NetFlowV5Description {
            get {
                return ResourceManager.GetString("NetFlowV5Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Далее.
        /// </summary>
        internal static string NEXT {
            get {
                return ResourceManager.GetString("NEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Служба не существует.
        /// </summary>
        internal static string NOTEXIST {
            get {
                return ResourceManager.GetString("NOTEXIST", resourceCulture);
            }
        }
        
        internal static string NotSupportedField {
            get {
                return ResourceManager.GetString("NotSupportedField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Устанавливает фильтр в списке для всех правил..
        /// </summary>
        internal static string REGFILTER {
            get {
                return ResourceManager.GetString("REGFILTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Установить.
        /// </summary>
        internal static string SERVICEINSTALL {
            get {
                return ResourceManager.GetString("SERVICEINSTALL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Не установлен.
        /// </summary>
        internal static string SERVICENOTINSTALLED {
            get {
                return ResourceManager.GetString("SERVICENOTINSTALLED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Ожидание.
        /// </summary>
        internal static string SERVICEPENDING {
            get {
                return ResourceManager.GetString("SERVICEPENDING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Удалить.
        /// </summary>
        internal static string SERVICEREMOVE {
            get {
                return ResourceManager.GetString("SERVICEREMOVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Остановлен.
        /// </summary>
        internal static string SERVICESTOPPED {
            get {
                return ResourceManager.GetString("SERVICESTOPPED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Работает.
        /// </summary>
        internal static string SERVICEWORKING {
            get {
                return ResourceManager.GetString("SERVICEWORKING", resourceCulture);
            }
        }
    }
}
