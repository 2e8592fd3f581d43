/*
 * Internal command holding a FunctionBlock to create, plus an optional DomainEventHandler and an
 * optional async callback that takes a FunctionBlockSnapshot.
 */
using System;
using System.Threading.Tasks;
using AgentModel;
using StEditor.Application.Domain.FunctionBlock;

namespace StEditor.Application.Messages;

/// <summary>
/// Команда на создание нового функционального блока
/// </summary>
internal sealed class CreateFunctionBlock
{
    internal FunctionBlock FunctionBlock { get; }

    internal DomainEventHandler Handler { get; }

    /// <summary>
    /// Null when the constructor gets no onStored argument, so any reader must check for null
    /// before awaiting it.
    /// </summary>
    internal Func<FunctionBlockSnapshot, Task> OnStored { get; }

    internal CreateFunctionBlock(
        FunctionBlock functionBlock,
        DomainEventHandler handler = null,
        Func<FunctionBlockSnapshot, Task> onStored = null)
    {
        FunctionBlock = functionBlock;
        OnStored = onStored;
        Handler = handler;
    }
}
