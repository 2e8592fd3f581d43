/*
 * A message asking the presenter manager to add a view for a program. Unlike the function and
 * function block versions, it also carries the program's variables, the known type names and the
 * variable errors, each as an immutable list. The caller's follow-up is OnPresenterAdded, which
 * receives a PresenterAdded value and returns a Task. Every argument is stored as passed, without
 * null checks.
 */
using System.Collections.Immutable;
using FunctionalProgramming;
using StEditor.Application.ApplicationLayer;
using StEditor.Application.BoundaryObjects;
using StEditor.Application.Domain.ProgramCode;

namespace StEditor.Application.Messages.PresenterManager
{
    public sealed class AddNewProgramPresenter
    {
        public string Title { get; }
        public Guid ComponentUId { get; }
        public ComponentData Content { get; }
        public IImmutableList<VariableData> Variables { get; }
        public IImmutableList<string> TypeNames { get; }
        public Func<PresenterAdded, Task> OnPresenterAdded { get; }
        public IImmutableList<VariableError> Errors { get; }
        public string FileName { get; }
        public string ProgramName { get; }
        public Error ProgramError { get; }


        /// <summary>
        /// The lists come right after the content, in the order variables, type names, errors; the
        /// names, the Error and the callback follow.
        /// </summary>
        public AddNewProgramPresenter(Guid componentUId, ComponentData content, IImmutableList<VariableData> variables, 
            IImmutableList<string> typeNames, IImmutableList<VariableError> errors, string title, string fileName, string programName, Error programError, Func<PresenterAdded, Task> onPresenterAdded)
        {
            ComponentUId = componentUId;
            Title = title;
            FileName = fileName;
            OnPresenterAdded = onPresenterAdded;
            Errors = errors;
            TypeNames = typeNames;
            Variables = variables;
            Content = content;
            ProgramName = programName;
            ProgramError = programError;
        }
    }
}
