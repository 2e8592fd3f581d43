/*
 * Builds a program, function or function block into a BuildComponentResult and sends it on the
 * caller's return channel. Each Build method loads the component from its own repository by
 * component UId, then gets its source text through GetComponentSourceCode. That method prefers the
 * text of an open presenter and otherwise reads the saved source file through the serializer. The
 * file name sent back is the component's file name with its extension replaced by the source code
 * extension. A missing component or missing source ends in InvalidOperationException instead of a
 * result.
 */
using System.Collections.Immutable;
using AgentModel;
using AgentModel.Contract;
using EditorModule.Messages;
using EditorModule.Messages.CommandResults;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using StEditor.Application.Domain;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Messages;
using StEditor.Application.Messages.FunctionRepository;
using StEditor.Application.Messages.ProgramCodeRepository;
using BuildedProjectComponent = EditorModule.Messages.BuildedProjectComponent;
using ProjectComponent = EditorModule.Messages.ProjectComponent;
using PresenterManager = StEditor.Application.Messages.PresenterManager;

namespace StEditor.Application.ApplicationLayer;

internal class BuildComponentService : IBuildComponentService
{
    private readonly IRepositoryAgent<Program> _programRepo;
    private readonly IRepositoryAgent<Function> _functionRepo;
    private readonly IRepositoryAgent<FunctionBlock> _functionBlockRepo;
    /// <summary>
    /// Answers which presenter, if any, is open for a component UId; GetComponentSourceCode asks it
    /// first.
    /// </summary>
    private readonly IReplyAgent _presenterManager;
    /// <summary>
    /// Reads a component's source file, used only when no presenter is open for the component.
    /// </summary>
    private readonly IReplyAgent<ISerializerMessage> _serializer;

    public BuildComponentService(
        IRepositoryAgent<Program> programRepo,
        IRepositoryAgent<Function> functionRepo,
        IRepositoryAgent<FunctionBlock> functionBlockRepo,
        [InjectAgent(InjectingAgentType.PresenterManager)]
        IReplyAgent presenterManager,
        IReplyAgent<ISerializerMessage> serializer)
    {
        _programRepo = programRepo;
        _functionRepo = functionRepo;
        _functionBlockRepo = functionBlockRepo;
        _presenterManager = presenterManager;
        _serializer = serializer;
    }

    /// <summary>
    /// Programs are sent back as BuildedProgramComponent, whereas functions and function blocks use
    /// BuildedPouComponent.
    /// </summary>
    public Task BuildProgramBy(Guid componentUId, IMessageChannel<BuildComponentResult> returnChannel)
    {
        // Local function so it can capture returnChannel; it runs only after the program has been
        // found.
        Task<Option<ValueTask>> ReturnBuildedComponentResult(Program program)
        {
            // Path.ChangeExtension replaces only the last extension, so "Main.prog" becomes "Main"
            // followed by SourceCodeExtension, and a name without an extension simply gets it
            // appended.
            return GetComponentSourceCode(program.ProgramComponentUId, program.ComponentName.FileName)
                .IfNone(() => throw new InvalidOperationException())
                .Map(sourceCode => returnChannel.Send(
                    new BuildComponentResult
                    {
                        BuildedComponent = new BuildedProgramComponent
                        {
                            UniqueId = program.ProgramComponentUId,
                            Name = program.ComponentName.Value,
                            FileName = Path.ChangeExtension(program.ComponentName.FileName, Constants.SourceCodeExtension),
                            SourceCode = sourceCode
                        }
                    })
                );
        }

        // A missing program throws before any source lookup, so nothing is sent on returnChannel
        // in that case.
        return _programRepo.Ask<Program>(new LoadComponentByComponentUId(componentUId)).AsOption()
            .IfNone(() => throw new InvalidOperationException())
            .Bind(ReturnBuildedComponentResult);
    }

    /// <summary>
    /// Same flow as BuildProgramBy, but it loads from the function repository and keys the
    /// presenter lookup on FunctionComponentUId.
    /// </summary>
    public Task BuildFunctionBy(Guid componentUId, IMessageChannel<BuildComponentResult> returnChannel)
    {
        Task<Option<ValueTask>> ReturnBuildedComponentResult(Function function)
        {
            // Missing source, whether there is no open presenter and no readable file, throws
            // instead of sending an empty result.
            return GetComponentSourceCode(function.FunctionComponentUId, function.ComponentName.FileName)
                .IfNone(() => throw new InvalidOperationException())
                .Map(sourceCode => returnChannel.Send(
                    new BuildComponentResult
                    {
                        BuildedComponent = new BuildedPouComponent
                        {
                            UniqueId = function.FunctionComponentUId,
                            Name = function.ComponentName.Value,
                            FileName = Path.ChangeExtension(function.ComponentName.FileName, Constants.SourceCodeExtension),
                            SourceCode = sourceCode
                        }
                    })
                );
        }

        return _functionRepo.Ask<Function>(new LoadComponentByComponentUId(componentUId)).AsOption()
            .IfNone(() => throw new InvalidOperationException())
            .Bind(ReturnBuildedComponentResult);
    }

    /// <summary>
    /// Same flow as building a function, using the function block's component id and file name.
    /// </summary>
    public Task BuildFunctionBlockBy(Guid componentUId, IMessageChannel<BuildComponentResult> returnChannel)
    {
        Task<Option<ValueTask>> ReturnBuildedComponentResult(FunctionBlock functionBlock)
        {
            // FunctionBlockComponentUId is used both to find the presenter or file and as the
            // UniqueId of the built component.
            return GetComponentSourceCode(functionBlock.FunctionBlockComponentUId, functionBlock.ComponentName.FileName)
                .IfNone(() => throw new InvalidOperationException())
                .Map(sourceCode => returnChannel.Send(
                        new BuildComponentResult
                        {
                            BuildedComponent = new BuildedPouComponent
                            {
                                UniqueId = functionBlock.FunctionBlockComponentUId,
                                Name = functionBlock.ComponentName.Value,
                                FileName = Path.ChangeExtension(functionBlock.ComponentName.FileName, Constants.SourceCodeExtension),
                                SourceCode = sourceCode
                            }
                        })
                );
        }

        // A function block that cannot be loaded throws here, before any source lookup.
        return _functionBlockRepo.Ask<FunctionBlock>(new LoadComponentByComponentUId(componentUId)).AsOption()
            .IfNone(() => throw new InvalidOperationException())
            .Bind(ReturnBuildedComponentResult);
    }

    /// <summary>
    /// fileNameTemplate is consulted only when no presenter is open for componentUId.
    /// </summary>
    private Task<Option<string>> GetComponentSourceCode(Guid componentUId, string fileNameTemplate)
    {
        // An open presenter's current text is asked for with GetSourceCode and wrapped as an
        // Option. Without a presenter, the serializer answers with an Option itself, and that may
        // be none.
        return _presenterManager.Ask<IReplyAgent>(new PresenterManager.GetPresenterByComponentUId(componentUId)).AsOption()
            .Match(presenter => presenter.Ask<string>(new GetSourceCode()).AsOption(),
                () => _serializer.Ask<Option<string>>(new ReadSourceCodeFile(fileNameTemplate)));
    }
}
