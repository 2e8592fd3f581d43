/*
 * Checks the Program aggregate's rules and ValidateVariablesService directly, with no kernel. The
 * rules covered are the events raised when a name does or does not match its file stem, duplicate
 * names ignoring case, and per-field variable errors. Validate builds a program, adds the given
 * variables and returns the service's errors, rethrowing the service's failure.
 */
using FunctionalProgramming;
using StEditor.Application.Domain;
using StEditor.Application.Domain.Events;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Domain.ProgramCode.Commands;
using StEditor.Application.Domain.ProgramCode.Errors;

namespace StEditor.Application.Tests;

/// <summary>The program's invariants, name/file mismatch and variable validation.</summary>
public sealed class DomainRulesTests
{
    /// <summary>
    /// INT is backed by short with short.MinValue and short.MaxValue, so the default 40000 used
    /// below exceeds 32767.
    /// </summary>
    private static readonly VariableType[] Types =
    [
        new("bool", typeof(bool), false, true, false),
        new("INT", typeof(short), short.MinValue, short.MaxValue, (short)0),
    ];

    /// <summary>
    /// By default the name "Main" matches the file stem, so no mismatch is recorded.
    /// </summary>
    private static Program NewProgram(string name = "Main", string file = "/p/POU/Main") =>
        Program.Create(Guid.NewGuid(), new Name(name, file), Guid.NewGuid());

    private static Variable NewVariable(string name, string scope = "VAR", string type = "bool", string property = "", object? defaultValue = null) =>
        new(Guid.NewGuid(), name, new VariableScope(scope), type, new VariableProperty(property), "", defaultValue);

    /// <summary>
    /// Each variable goes through AddVariable, so adding a duplicate name throws here, before
    /// validation runs.
    /// </summary>
    private static IEnumerable<ProgramCodeError> Validate(params Variable[] variables)
    {
        var program = NewProgram();
        foreach (var variable in variables)
        {
            program.Execute(new AddVariable(variable));
        }
        return new ValidateVariablesService().ValidateBy(program, Types)
            .Match(errors => errors.ToList(), ex => throw ex);
    }

    [Theory]
    [InlineData("Main", "/p/POU/main", false)]
    [InlineData("Main", "/p/POU/Pump", true)]
    public void Create_RecordsAMismatchOnlyWhenTheNameIsNotTheFileStem(string name, string file, bool mismatched)
    {
        var program = NewProgram(name, file);

        Assert.Equal(mismatched, program.RecordedEvents.OfType<NameMismatchWithFileNameDetected>().Any());
    }

    [Fact]
    public void Rename_ToTheFileStem_FixesTheMismatch_AndToTheSameNameDoesNothing()
    {
        var program = NewProgram("Pump", "/p/POU/Main");
        // Clears the creation-time mismatch event so only the rename's events are checked.
        program.ClearRecordedEvents();

        // Renaming to the current name records nothing.
        program.Execute(new Rename(new Name("Pump", "/p/POU/Main")));
        Assert.Empty(program.RecordedEvents);

        program.Execute(new Rename(new Name("Main", "/p/POU/Main")));
        // Renaming to the stem records ProgramRenamed, then NameMismatchWithFileNameFixed, in that
        // order.
        Assert.Equal([typeof(ProgramRenamed), typeof(NameMismatchWithFileNameFixed)], program.RecordedEvents.Select(e => e.GetType()));
    }

    [Fact]
    public void AddVariable_WithANameTakenIgnoringCase_ThrowsAndChangesNothing()
    {
        var program = NewProgram();
        program.Execute(new AddVariable(NewVariable("Speed")));
        program.ClearRecordedEvents();

        // "SPEED" clashes with "Speed" ignoring case; the program keeps one variable and records
        // no event.
        Assert.Throws<InvalidOperationException>(() => program.Execute(new AddVariable(NewVariable("SPEED"))));

        Assert.Single(program.GetAllVariables());
        Assert.Empty(program.RecordedEvents);
    }

    [Fact]
    public void RemoveVariable_Unknown_Throws()
    {
        Assert.Throws<InvalidOperationException>(() => NewProgram().Execute(new RemoveVariable(Guid.NewGuid())));
    }

    [Theory]
    [InlineData("1motor", "VAR", "bool", "", typeof(VariableNameError))]
    [InlineData("INT", "VAR", "bool", "", typeof(VariableNameError))]
    [InlineData("motor", "VAR_GLOBAL", "bool", "", typeof(VariableScopeError))]
    [InlineData("motor", "VAR", "bool", "VOLATILE", typeof(VariablePropertyError))]
    [InlineData("motor", "VAR", "REAL", "", typeof(VariableTypeError))]
    [InlineData("motor", "VAR_INPUT", "bool", "CONSTANT", typeof(VariableScopePropertyCombinationError))]
    [InlineData("motor", "VAR_TEMP", "bool", "RETAIN", typeof(VariableScopePropertyCombinationError))]
    public void Validate_ReportsEachInvalidField(string name, string scope, string type, string property, Type error)
    {
        Assert.Equal([error], Validate(NewVariable(name, scope, type, property)).Select(e => e.GetType()));
    }

    [Theory]
    [InlineData("VAR_STAT", "CONSTANT")]
    [InlineData("VAR_IN_OUT", "RETAIN")]
    [InlineData("VAR", "PERSISTENT")]
    public void Validate_AcceptsTheOtherScopePropertyPairs(string scope, string property)
    {
        Assert.Empty(Validate(NewVariable("motor", scope, "bool", property)));
    }

    [Fact]
    public void Validate_ReportsADefaultOutOfRange_AndNamesThatDifferOnlyInCase()
    {
        var speed = NewVariable("Speed", type: "INT");
        var upper = NewVariable("Limit", type: "INT", defaultValue: "40000");
        var program = NewProgram();
        program.Execute(new AddVariable(speed));
        program.Execute(new AddVariable(upper));
        // Renames Limit to SPEED through ChangeVariableByUId, which bypasses AddVariable's
        // duplicate check, so validation must report the clash.
        program.Execute(new ChangeVariableByUId(upper.UniqueId, "SPEED", "INT", "", new VariableScope("VAR"), new VariableProperty(""), "40000"));

        var errors = new ValidateVariablesService().ValidateBy(program, Types).Match(e => e.ToList(), ex => throw ex);

        Assert.Contains(errors, e => e is VariableDefaultValueError);
        var clash = Assert.Single(errors.OfType<VariableNamesIntersectionError>());
        // The clash lists the unique ids of both variables whose names differ only in case.
        Assert.Equal(2, clash.IntersectedVariableUIds.Length);
    }
}
