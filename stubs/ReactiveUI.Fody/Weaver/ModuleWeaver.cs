// Stands in for the ReactiveUI.Fody weaver (not served): every auto-property marked
// [ReactiveUI.Fody.Helpers.Reactive] gets the setter
//   this.RaiseAndSetIfChanged(ref <backing field>, value, "Name");
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

public class ModuleWeaver : BaseModuleWeaver
{
    const string Attribute = "ReactiveUI.Fody.Helpers.ReactiveAttribute";

    public override IEnumerable<string> GetAssembliesForScanning()
    {
        yield return "ReactiveUI";
    }

    public override bool ShouldCleanReference => false;

    public override void Execute()
    {
        MethodReference raise = null;
        foreach (var type in ModuleDefinition.GetTypes())
        foreach (var property in type.Properties.Where(p => p.CustomAttributes.Any(a => a.AttributeType.FullName == Attribute)))
        {
            var setter = property.SetMethod;
            var field = type.Fields.FirstOrDefault(f => f.Name == $"<{property.Name}>k__BackingField");
            if (setter == null || field == null)
            {
                WriteError($"[Reactive] needs an auto-property with a setter: {type.FullName}.{property.Name}", setter);
                continue;
            }
            raise ??= ModuleDefinition.ImportReference(FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions").Methods
                .Single(m => m.Name == "RaiseAndSetIfChanged" && m.Parameters.Count == 4));

            var call = new GenericInstanceMethod(raise);
            call.GenericArguments.Add(type.HasGenericParameters ? type.MakeGenericInstanceType(type.GenericParameters.ToArray()) : type);
            call.GenericArguments.Add(property.PropertyType);
            FieldReference fieldRef = type.HasGenericParameters
                ? new FieldReference(field.Name, field.FieldType, type.MakeGenericInstanceType(type.GenericParameters.ToArray()))
                : field;

            var body = setter.Body;
            body.Instructions.Clear();
            body.ExceptionHandlers.Clear();
            var il = body.GetILProcessor();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldflda, fieldRef);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldstr, property.Name);
            il.Emit(OpCodes.Call, call);
            il.Emit(OpCodes.Pop);
            il.Emit(OpCodes.Ret);
        }
    }
}
