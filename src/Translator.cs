/*
 * Converts between domain objects and the editor's message and boundary types. Variable snapshots
 * become editor variables, domain validation errors become per-field variable errors, and
 * breakpoints move between their domain form, stored data and the online-mode message. Every
 * member is static and keeps no state. The private helpers for enums and states throw
 * NotSupportedException on any value they do not list. When breakpoint data is turned back into a
 * domain breakpoint, the online flag chooses only the debug wrapper, and that wrapper is dropped
 * again on the way back to data.
 */
using EditorModule.Messages;
using StEditor.Application.ApplicationLayer;
using StEditor.Application.BoundaryObjects;
using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Domain.ProgramCode.Errors;
using System;
using System.Collections.Immutable;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using OnlineMode = EditorModule.Messages.OnlineMode;
using VariableScope = EditorModule.Messages.VariableScope;
using VariableProperty = EditorModule.Messages.VariableProperty;

namespace StEditor.Application
{
    internal class Translator
    {
        /// <summary>
        /// Scope and property go through the private enum switches, so a value outside the listed
        /// members throws NotSupportedException instead of producing a variable.
        /// </summary>
        internal static EditorModule.Messages.Variable To(VariableSnapshot v)
        {
            return new EditorModule.Messages.Variable()
            {
                Name = v.Name,
                TypeName = v.TypeName,
                Property = To(v.Property.Value),
                Scope = To(v.Scope.Value),
                DefaultValue = v.DefaultValue
            };
        }

        /// <summary>
        /// The result lists all per-field errors first, followed by the errors derived from name
        /// intersections. Errors of any other kind are filtered out by OfType, and empty input
        /// gives an empty list.
        /// </summary>
        internal static IImmutableList<ApplicationLayer.VariableError> To(IEnumerable<ProgramCodeError> errors)
        {
            // The list copy lets the input be read twice, once for each OfType pass.
            var errorList = errors.ToList();
            // This query is deferred, so it is evaluated again, building new error objects, for
            // each intersection error and once more when the result is assembled.
            var propertyErrors = errorList.OfType<Domain.ProgramCode.Errors.VariableError>().Select(To);
            // Each intersection error can add one entry per intersected UId. For example, an
            // intersection on "Speed" with three UIds adds three identical VariableName errors,
            // unless a name error for "speed" (matched case-insensitively) is already present, in
            // which case it adds none.
            var intersectionErrors = errorList.OfType<VariableNamesIntersectionError>().SelectMany(error => To(error, propertyErrors.ToArray()));

            return ImmutableList.Create(propertyErrors.Concat(intersectionErrors).ToArray());
        }

        /// <summary>
        /// The component UId, line and offset form the location. The stored display state is
        /// wrapped in EnabledDebug when online mode is on, and in DisabledDebug otherwise.
        /// </summary>
        internal static Breakpoint From(BreakpointData data, bool isOnlineModeEnabled)
        {
            var location = new BreakpointLocation(data.ComponentUId, data.LineNumber, data.Offset);
            BreakpointDebugState state = isOnlineModeEnabled
                ? new EnabledDebug(From(data.State))
                : new DisabledDebug(From(data.State));

            return new Breakpoint(location, state, data.FileName);
        }

        /// <summary>
        /// Only the inner breakpoint state is kept. Whether the breakpoint was wrapped for online
        /// or offline mode is lost, and any other wrapper type throws NotSupportedException.
        /// </summary>
        internal static BreakpointData To(Breakpoint breakpoint)
        {
            var lineNumber = breakpoint.Location.LineNumber;
            var offset = breakpoint.Location.Offset;
            var state = breakpoint.State switch
            {
                EnabledDebug debug => To(debug.CurrentState),
                DisabledDebug debug => To(debug.CurrentState),
                _ => throw new NotSupportedException()
            };

            return new BreakpointData(lineNumber, offset, state, breakpoint.Location.ComponentUId, breakpoint.FileName);
        }

        /// <summary>
        /// Line and offset are cast to uint. IsEnabled is true only when the inner state is
        /// EnabledBreakpoint, under either wrapper. Disabled, Blocked or an unknown wrapper gives
        /// false instead of throwing.
        /// </summary>
        internal static OnlineMode.Breakpoint From(Breakpoint breakpoint)
        {
            return new OnlineMode.Breakpoint
            {
                ComponentUId = breakpoint.Location.ComponentUId,
                LineNumber = (uint)breakpoint.Location.LineNumber,
                Offset = (uint)breakpoint.Location.Offset,
                FileName = breakpoint.FileName,
                IsEnabled = breakpoint.State switch
                {
                    EnabledDebug debug => debug.CurrentState is EnabledBreakpoint,
                    DisabledDebug debug => debug.CurrentState is EnabledBreakpoint,
                    _ => false
                }
            };
        }

        /// <summary>
        /// IsEnabled is true only for the Enabled display state, so Disabled and Blocked both send
        /// false.
        /// </summary>
        internal static OnlineMode.Breakpoint From(BreakpointData breakpoint)
        {
            return new OnlineMode.Breakpoint
            {
                ComponentUId = breakpoint.ComponentUId,
                LineNumber = (uint)breakpoint.LineNumber,
                Offset = (uint)breakpoint.Offset,
                FileName = breakpoint.FileName,
                IsEnabled = breakpoint.State == BreakpointDisplayState.Enabled
            };
        }

        /// <summary>
        /// Disabled, Enabled and Blocked are mapped; Blocked also means the line has a breakpoint,
        /// so it is taken as blocked from the enabled state. Any other value throws
        /// NotSupportedException.
        /// </summary>
        internal static BreakpointState From(BreakpointDisplayState state)
        {
            return state switch
            {
                BreakpointDisplayState.Disabled => new DisabledBreakpoint(),
                BreakpointDisplayState.Enabled => new EnabledBreakpoint(),
                BreakpointDisplayState.Blocked => new BlockedBreakpoint(new EnabledBreakpoint()),
                _ => throw new NotSupportedException()
            };
        }

        /// <summary>
        /// A null argument falls through to the discard arm and throws NotSupportedException, like
        /// any value not listed.
        /// </summary>
        private static VariableScope To(VariableScopeEnum? e) =>
            e switch
            {
                VariableScopeEnum.Var => VariableScope.Var,
                VariableScopeEnum.VarInOut => VariableScope.VarInOut,
                VariableScopeEnum.VarInput => VariableScope.VarInput,
                VariableScopeEnum.VarOutput => VariableScope.VarOutput,
                VariableScopeEnum.VarStat => VariableScope.VarStat,
                VariableScopeEnum.VarTemp => VariableScope.VarTemp,
                _ => throw new NotSupportedException()
            };

        /// <summary>
        /// As with scope, null or an unlisted value throws NotSupportedException.
        /// </summary>
        private static VariableProperty To(VariablePropertyEnum? e) =>
            e switch
            {
                VariablePropertyEnum.None => VariableProperty.None,
                VariablePropertyEnum.Constant => VariableProperty.Constant,
                VariablePropertyEnum.Retain => VariableProperty.Retain,
                VariablePropertyEnum.Persistent => VariableProperty.Persistent,
                _ => throw new NotSupportedException(),
            };

        /// <summary>
        /// Each domain error names the editor field or fields it concerns and carries the offending
        /// raw value in the slot for that field, leaving the other slots null. The scope and
        /// property combination error names both fields, and the default value is passed as its
        /// ToString text.
        /// </summary>
        private static ApplicationLayer.VariableError To(Domain.ProgramCode.Errors.VariableError error) => error switch
        {
            VariableNameError e => new ApplicationLayer.VariableError(["VariableName"], e.Message, e.VariableName, null, null, null, null),
            VariableTypeError e => new ApplicationLayer.VariableError(["VariableTypeName"], e.Message, e.VariableName, e.InvalidTypeName, null, null, null),
            VariableScopeError e => new ApplicationLayer.VariableError(["VariableScope"], e.Message, e.VariableName, null, e.InvalidScope.GetInputValue(), null, null),
            VariablePropertyError e => new ApplicationLayer.VariableError(["VariableProperty"], e.Message, e.VariableName, null, null, e.InvalidProperty.GetInputValue(), null),
            VariableDefaultValueError e => new ApplicationLayer.VariableError(["DefaultValue"], e.Message, e.VariableName, null, null, null, e.InvalidValue.ToString()),
            VariableScopePropertyCombinationError e => new ApplicationLayer.VariableError(["VariableScope", "VariableProperty"], e.Message, e.VariableName, null, e.InvalidScope.GetInputValue(), e.InvalidProperty.GetInputValue(), null),
            _ => throw new NotSupportedException()
        };

        /// <summary>
        /// The filter does not depend on the UId. Either every UId yields a copy of the same
        /// VariableName error, or none does, when a single-field name error for the same name
        /// already exists.
        /// </summary>
        private static IEnumerable<ApplicationLayer.VariableError> To(VariableNamesIntersectionError error, IReadOnlyCollection<ApplicationLayer.VariableError> errors) =>
            error.IntersectedVariableUIds
                .Where(uid => !errors.Any(e => string.Equals(e.VariableName, error.VariableName, StringComparison.OrdinalIgnoreCase) && e.PropertyNames.Length == 1 && string.Equals(e.PropertyNames[0], "VariableName", StringComparison.Ordinal)))
                .Select(uid => new ApplicationLayer.VariableError(["VariableName"], error.Message, error.VariableName, null, null, null, null));

        /// <summary>
        /// This maps the inner breakpoint state to the display state used in stored data, one case
        /// for each of the three known states.
        /// </summary>
        private static BreakpointDisplayState To(BreakpointState state) => state switch
        {
            BlockedBreakpoint => BreakpointDisplayState.Blocked,
            DisabledBreakpoint => BreakpointDisplayState.Disabled,
            EnabledBreakpoint => BreakpointDisplayState.Enabled,
            _ => throw new NotSupportedException()
        };
    }
}
