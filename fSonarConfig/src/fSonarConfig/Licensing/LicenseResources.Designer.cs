namespace fSonarConfig.Licensing {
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
    internal class LicenseResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LicenseResources() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, используемого этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("fSonarConfig.Licensing.LicenseResources", typeof(LicenseResources).Assembly);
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
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Ключ активации успешно применен..
        /// </summary>
        internal static string ActivationKeyAppliedSuccessfully {
            get {
                return ResourceManager.GetString("ActivationKeyAppliedSuccessfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Не удается установить ключ активации. .
        /// </summary>
        internal static string ActivationKeyCannotBeSet {
            get {
                return ResourceManager.GetString("ActivationKeyCannotBeSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Запрос активации отправлен..
        /// </summary>
        internal static string ActivationRequestSent {
            get {
                return ResourceManager.GetString("ActivationRequestSent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Не удается связаться с сервером QuataRo.
        /// </summary>
        internal static string CannotContactQuataRoLabel {
            get {
                return ResourceManager.GetString("CannotContactQuataRoLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Не удалось связаться с сервером QuataRo для отправки запроса активации. Это, скорее всего, означает, что ваш компьютер не подключен к сети Интернет. Если вы уверены, что ваш компьютер подключен к Интернету, попробуйте выполнить процесс активации позже или свяжитесь с нашим тех....
        /// </summary>
        internal static string CannotContactQuataRoMsg {
            get {
                return ResourceManager.GetString("CannotContactQuataRoMsg", resourceCulture);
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
        ///   Поиск локализованной строки, подобной Невозможно сохранить местоположение ключей активации..
        /// </summary>
        internal static string CannotSaveActivationKeyLocation {
            get {
                return ResourceManager.GetString("CannotSaveActivationKeyLocation", resourceCulture);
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
        ///   Поиск локализованной строки, подобной Необходимо заполнить поле владелец.
        /// </summary>
        internal static string FILLOWNER {
            get {
                return ResourceManager.GetString("FILLOWNER", resourceCulture);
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
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap login {
            get {
                object obj = ResourceManager.GetObject("login", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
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
        
        /// <summary>
        ///   Поиск локализованной строки, подобной Устанавливает фильтр в списке для всех правил..
        /// </summary>
        internal static string REGFILTER {
            get {
                return ResourceManager.GetString("REGFILTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap wizard_lic {
            get {
                object obj = ResourceManager.GetObject("wizard_lic", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
