/*
 * Internal command holding a Function to create, plus an optional DomainEventHandler and an
 * optional async callback that takes a FunctionSnapshot; either omitted argument leaves its
 * property null.
 */
using System;
using System.Threading.Tasks;
using AgentModel;
using StEditor.Application.Domain.Function;

namespace StEditor.Application.Messages;

/// <summary>
/// Команда на создание функции
/// </summary>
internal sealed class CreateFunction
{
    internal Function Function { get; }

    internal DomainEventHandler Handler { get; }

    internal Func<FunctionSnapshot, Task> OnStored { get; }

    internal CreateFunction(
        Function function,
        DomainEventHandler handler = null,
        Func<FunctionSnapshot, Task> onStored = null)
    {
        Function = function;
        OnStored = onStored;
        Handler = handler;
    }
}
