/*
 * Groups variable snapshots to add or change and variable ids to remove for a rollback.
 */
using FunctionalProgramming;
using StEditor.Application.Domain.ProgramCode;
using System;

namespace StEditor.Application.ApplicationLayer;

internal record struct VariablesRollbackPlan(FList<VariableSnapshot> ToAdd, FList<Guid> ToRemove, FList<VariableSnapshot> ToChange);
