/*
 * Immutable pair of a program's display name and its file path, with equality based on both
 * values. Every With method builds a new instance through the constructor, so IsMismatched is
 * recomputed for each copy. The methods that rebuild the path keep the directory and extension of
 * the current file and replace only the file's base name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AgentModel;
using FunctionalProgramming;

namespace StEditor.Application.Domain
{
    /// <summary>
    /// Имя программы
    /// </summary>
    public class Name : ValueObject<Name>
    {
        /// <summary>
        /// Наименование программы
        /// </summary>
        public string Value
        {
            get;
        }

        /// <summary>
        /// Имя файла программы
        /// </summary>
        public string FileName
        {
            get;
        }

        /// <summary>
        /// Они <see cref="Value"/> и <see cref="FileName"/> разные
        /// </summary>
        public bool IsMismatched
        {
            get;
        }

        /// <summary>
        /// True for the name of a component (program, function, function block) that has its own
        /// file; every Name made here is one. An instance's name would be false.
        /// </summary>
        public bool IsElementaryComponent => true;

        /// <summary>
        /// Конструктор
        /// </summary>
        public Name(string value, string fileName)
        {
            Value = value;
            FileName = fileName;
            // The comparison ignores case and the extension, so Value "Pump" with file "pump.xml"
            // is not mismatched.
            IsMismatched = !String.Equals(Value, Path.GetFileNameWithoutExtension(FileName), StringComparison.OrdinalIgnoreCase);
        }

        public static Name FromPath(string path, string name)
        {
            // The file name gets no extension, so its stem equals the name unless the name
            // contains a dot: "a.b" has the stem "a" and is mismatched.
            return new Name(name, Path.Combine(path, name));
        }
        
        /// <summary>
        /// Создает новый экземпляр пути имени проекта
        /// </summary>
        /// <param name="newFileName">Имя файла</param>
        /// <returns>Новый экземпляр пути имени проекта</returns>
        public Name WithFileName(string newFileName)
        {
            return new Name(Value, newFileName);
        }

        /// <summary>
        /// Создает новый экземпляр пути названия проекта
        /// </summary>
        /// <param name="newName">Новое имя проекта</param>
        /// <returns>Новый экземпляр пути названия проекта</returns>
        public Name WithName(string newName)
        {
            return new Name(newName, this.FileName);
        }

        /// <summary>
        /// Создает новый экземпляр пути названия файла проекта на основании наименования
        /// </summary>
        /// <returns>Новый экземпляр пути названия проекта</returns>
        public Name WithFileNameFromName()
        {
            // A null directory, which Path.GetDirectoryName returns for a root path, ends in
            // InvalidOperationException. A bare file name gives an empty directory, so the result
            // has no directory part. With Value "New", "old.prg" in some folder becomes "New.prg"
            // in the same folder.
            return Path.GetDirectoryName(FileName)
                .AsOption()
                .ThrowIfNone<InvalidOperationException>()
                .Map(fileDir => Path.Combine(fileDir, this.Value + Path.GetExtension(FileName)))
                .Map(newFileName => new Name(Value, newFileName))
                .Unwrap();
        }
        
        /// <summary>
        /// Создает новый экземпляр пути названия проекта на основании нового имени
        /// </summary>
        /// <param name="newName">Новое имя проекта</param>
        /// <returns>Новый экземпляр пути названия проекта</returns>
        public Name WithNewName(string newName)
        {
            // Follows the same path rule as WithFileNameFromName, but Value changes too, keeping
            // the file stem and the name in step.
            return Path.GetDirectoryName(FileName)
                .AsOption()
                .ThrowIfNone<InvalidOperationException>()
                .Map(fileDir => Path.Combine(fileDir, newName + Path.GetExtension(FileName)))
                .Map(newFileName => new Name(newName, newFileName))
                .Unwrap();
        }
        
        /// <summary>
        /// Формирует путь файла исходного кода
        /// </summary>
        /// <returns>Путь файла исходного кода</returns>
        public string GetSourceCodeFileName()
        {
            // Replaces any extension with ".st" or adds it, so "Pump.prg" gives "Pump.st".
            return Path.ChangeExtension(FileName, Constants.SourceCodeExtension);
        }

        internal string GetNameByFileName()
        {
            return Path.GetFileNameWithoutExtension(FileName);
        }

        /// <inheritdoc />
        protected override IEnumerable<object> GetEqualityAttributes()
        {
            // Both values take part, so two names that differ only in their path are not equal.
            yield return Value;
            yield return FileName;
        }
    }
}
