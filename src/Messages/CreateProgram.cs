/*
 * Internal command holding a Program to create with an optional DomainEventHandler and an optional
 * async callback taking a ProgramSnapshot; the constructor stores all three as given, and the
 * optional two default to null.
 */
using System;
using System.Threading.Tasks;
using AgentModel;
using StEditor.Application.Domain.ProgramCode;

namespace StEditor.Application.Messages;

/// <summary>
/// Команда на создание программы
/// </summary>
internal sealed class CreateProgram
{
    internal Program Program { get; }

    internal DomainEventHandler Handler { get; }

    internal Func<ProgramSnapshot, Task> OnStored { get; }

    internal CreateProgram(
        Program program, 
        DomainEventHandler handler = null, 
        Func<ProgramSnapshot, Task> onStored = null)
    {
        Program = program;
        OnStored = onStored;
        Handler = handler;
    }
}
