namespace StEditor.Application.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("StEditor.Application.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Длина пути '{0}' превышает допустимую.
        /// </summary>
        internal static string FilePathIsGreaterThanAllowed {
            get {
                return ResourceManager.GetString("FilePathIsGreaterThanAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на FUNCTION_BLOCK {0} PUBLIC
        ///(*
        ///datatype: FUNCTION_BLOCK
        ///interface:
        ///
        ///*)
        ///
        ///ENDFUNCTION_BLOCK.
        /// </summary>
        internal static string FunctionBlockSourceCode {
            get {
                return ResourceManager.GetString("FunctionBlockSourceCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Операция с функциональным блоком прервана. Не удалось сформировать файлы для функционального блока..
        /// </summary>
        internal static string FunctionBlockWasNotCreated {
            get {
                return ResourceManager.GetString("FunctionBlockWasNotCreated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Операция с функциональным блоком прервана. Не удалось переименовать файлы.
        /// </summary>
        internal static string FunctionBlockWasNotRenamed {
            get {
                return ResourceManager.GetString("FunctionBlockWasNotRenamed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на FUNCTION {0} : void
        ///(*
        ///datatype: FUNCTION
        ///interface:
        ///
        ///*)
        ///
        ///ENDFUNCTION.
        /// </summary>
        internal static string FunctionSourceCode {
            get {
                return ResourceManager.GetString("FunctionSourceCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Операция с функцией прервана. Не удалось сформировать файлы для функции..
        /// </summary>
        internal static string FunctionWasNotCreated {
            get {
                return ResourceManager.GetString("FunctionWasNotCreated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Операция с функцией прервана. Не удалось переименовать файлы..
        /// </summary>
        internal static string FunctionWasNotRenamed {
            get {
                return ResourceManager.GetString("FunctionWasNotRenamed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение для переменной {0} не соответствует типу {1}.
        /// </summary>
        internal static string InvalidVariableDefaultValueByType {
            get {
                return ResourceManager.GetString("InvalidVariableDefaultValueByType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение для переменной {0} не соответствует типу {1} или находится вне области допустимых значений..
        /// </summary>
        internal static string InvalidVariableDefaultValueRange {
            get {
                return ResourceManager.GetString("InvalidVariableDefaultValueRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неправильное имя переменной {0}..
        /// </summary>
        internal static string InvalidVariableName {
            get {
                return ResourceManager.GetString("InvalidVariableName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неправильное значение свойства переменной {0}. Значение {1} не правомочно для этого свойства. Выберите другое значение..
        /// </summary>
        internal static string InvalidVariableProperty {
            get {
                return ResourceManager.GetString("InvalidVariableProperty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неправильная комбинаци свойств переменной {0}. Для области {1} нельзя применять набор {2} свойств..
        /// </summary>
        internal static string InvalidVariablePropertyForScope {
            get {
                return ResourceManager.GetString("InvalidVariablePropertyForScope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неправильное значение области видимости для переменной {0}. Область переменной типа {1} не может быть в {2}..
        /// </summary>
        internal static string InvalidVariableScope {
            get {
                return ResourceManager.GetString("InvalidVariableScope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Область переменной {0} типа {1} константой может быть только VAR..
        /// </summary>
        internal static string InvalidVariableScopeForConstantProperty {
            get {
                return ResourceManager.GetString("InvalidVariableScopeForConstantProperty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неправильный тип переменной {0} - {1}.
        /// </summary>
        internal static string InvalidVariableTypeName {
            get {
                return ResourceManager.GetString("InvalidVariableTypeName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на PROGRAM {0}
        ///(*
        ///datatype: PROGRAM
        ///interface:
        ///
        ///*)
        ///
        ///ENDPROGRAM.
        /// </summary>
        internal static string ProgramSourceCode {
            get {
                return ResourceManager.GetString("ProgramSourceCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Операция с программой прервана. Не удалось сформировать файлы для программы..
        /// </summary>
        internal static string ProgramWasNotCreated {
            get {
                return ResourceManager.GetString("ProgramWasNotCreated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Операция с программой прервана. Не удалось переименовать файлы..
        /// </summary>
        internal static string ProgramWasNotRenamed {
            get {
                return ResourceManager.GetString("ProgramWasNotRenamed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя переменной {0} совпадает с именем другой переменной..
        /// </summary>
        internal static string VariableNameAlreadyExist {
            get {
                return ResourceManager.GetString("VariableNameAlreadyExist", resourceCulture);
            }
        }
    }
}
