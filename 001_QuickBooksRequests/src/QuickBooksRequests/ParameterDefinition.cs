/*
 * Function definition whose value is not computed from its arguments but read from the current
 * record. A scalar definition looks up the name DataHelper.BuildSafeName builds from the call. Any
 * other definition looks up the lower-cased call.f.
 */
using System;
using System.Data.Common;

namespace QuickBooksRequests{
    using Type = System.Type;

/// <summary>Defines a function whose value is read from the current record.</summary>
internal sealed class ParameterDefinition : FunctionDefinition{

private bool isScalar;


//-----------------------------------
//Local constructor

public ParameterDefinition(string name, string returnType, int minArguments, int maxArguments, bool scalar) : base(name,returnType,minArguments,maxArguments){

isScalar = scalar;

}


/// <summary>
/// The arguments and argumentNames parameters play no part in the result.
/// </summary>
public override string Render(IPropertyMap record,FunctionCall2 call,string[] arguments,string[] argumentNames){

    string safeName,value;
    bool flag = isScalar;

    if (flag)
    {
        safeName = DataHelper.BuildSafeName(call);
        value = record.PX(safeName);
    }else{
        value = record.PX(call.f.ToLower());
    }

    return value;

}

/// <summary>
/// Always true, independent of arguments or record.
/// </summary>
public override bool IsDeterministic(){

    bool deterministic = true;

    return deterministic;

}

public override bool IsScalar(){

    bool scalar = isScalar;

    return scalar;

}


#pragma warning disable 0168

} //End ParameterDefinition class.

#pragma warning restore 0168

}
