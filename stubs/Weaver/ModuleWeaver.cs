// Replacement of ReactiveUI.Fody's weaver (not served by any registry): makes each [Reactive]
// auto-property raise its change by setting it through ReactiveUI's RaiseAndSetIfChanged.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;

public class ModuleWeaver : BaseModuleWeaver
{
    public override void Execute()
    {
        var raiseAndSetIfChanged = ModuleDefinition.ImportReference(FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions")
            .Methods.Single(method => method.Name == "RaiseAndSetIfChanged"));

        // Only [Reactive] properties are rewritten here; ReactiveUI.Fody's weaver also handles
        // [ObservableAsProperty].
        foreach (var type in ModuleDefinition.GetTypes())
        foreach (var property in type.Properties.Where(p => p.CustomAttributes.Any(a => a.AttributeType.FullName == "ReactiveUI.Fody.Helpers.ReactiveAttribute")))
        {
            var backingField = type.Fields.Single(field => field.Name == $"<{property.Name}>k__BackingField");
            var setter = property.SetMethod.Body.Instructions;
            setter.Clear();
            setter.Add(Instruction.Create(OpCodes.Ldarg_0));
            setter.Add(Instruction.Create(OpCodes.Ldarg_0));
            setter.Add(Instruction.Create(OpCodes.Ldflda, backingField));
            setter.Add(Instruction.Create(OpCodes.Ldarg_1));
            setter.Add(Instruction.Create(OpCodes.Ldstr, property.Name));
            setter.Add(Instruction.Create(OpCodes.Call, new GenericInstanceMethod(raiseAndSetIfChanged) { GenericArguments = { type, property.PropertyType } }));
            setter.Add(Instruction.Create(OpCodes.Pop));
            setter.Add(Instruction.Create(OpCodes.Ret));
        }
    }

    public override IEnumerable<string> GetAssembliesForScanning()
    {
        yield return "ReactiveUI";
    }
}
