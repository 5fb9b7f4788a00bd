/*
 * Declares generic void delegate types for methods whose parameters mix plain inputs with out or
 * ref results, shapes that Action and Func cannot express because their parameters are all by
 * value. The names give the counts and order: Funcs_in1_out2 takes one input and then two out
 * parameters, while Funcs_out1_in1 puts its out parameter first. The same set is declared again
 * inside the System namespace, where the ref forms are instead overloaded by type-parameter count
 * under the single name Funcs_ref.
 */
namespace CobraBuildTask.CommonAspects
{
    public delegate void Funcs_out1_in1<Tout1, Tin1>(out Tout1 a, Tin1 b);
    public delegate void Funcs_in1_out1<Tin1, Tout1>(Tin1 a, out Tout1 b);
    public delegate void Funcs_in1_out2<Tin1, Tout1, Tout2>(Tin1 a, out Tout1 b, out Tout2 c);
    public delegate void Funcs_in2_out2<Tin1, Tin2, Tout1, Tout2>(Tin1 a,Tin2 b, out Tout1 c, out Tout2 d);

    public delegate void Funcs_in3_out3<Tin1, Tin2,Tin3,Tout1, Tout2, Tout3>(Tin1 a, Tin2 b,Tin3 c, out Tout1 d, out Tout2 e, out Tout3 f);

    public delegate void Funcs_in1_out4<Tin1, Tout1, Tout2, Tout3, Tout4>(Tin1 a,out Tout1 d,out Tout2 e,out Tout3 f,out Tout4 g);

    public delegate void Funcs_in2_out4<Tin1,Tin2, Tout1, Tout2,Tout3, Tout4>(Tin1 a,Tin2 b, out Tout1 d, out Tout2 e, out Tout3 f, out Tout4 g);

    public delegate void Funcs_in1_ref1<T1,Tref1>(T1 a, ref Tref1 b);
    
    public delegate void Funcs_in2_ref2<T1,T2, Tref1, Tref2>(T1 a,T2 b, ref Tref1 c, ref Tref2 d);
    
    public delegate void Funcs_in1_ref2<T1,Tref1, Tref2>(T1 a, ref Tref1 b, ref Tref2 c);
   
    public delegate void Funcs_in3_ref3<T1,T2,T3, Tref1, Tref2,Tref3>(T1 a,T2 b, T3 c, ref Tref1 d, ref Tref2 e, ref Tref3 f);
    
    /// <summary>
    /// Ref-only shapes, from five parameters down to one, for methods that update every argument in
    /// place.
    /// </summary>
    public delegate void Funcs_ref5<Tref1, Tref2, Tref3, Tref4, Tref5>(ref Tref1 a, ref Tref2 b, ref Tref3 c, ref Tref4 d, ref Tref5 e);
    
    public delegate void Funcs_ref4<Tref1, Tref2, Tref3, Tref4>(ref Tref1 a, ref Tref2 b, ref Tref3 c, ref Tref4 d);
    
    public delegate void Funcs_ref3<Tref1, Tref2, Tref3>(ref Tref1 a, ref Tref2 b, ref Tref3 c);

    public delegate void Funcs_ref2<Tref1, Tref2>(ref Tref1 a, ref Tref2 b);

    public delegate void Funcs_ref1<Tref1>(ref Tref1 a);


}

namespace System
{
    /// <summary>
    /// These copies live in System, so any file with using System sees them; a file that also
    /// imports CobraBuildTask.CommonAspects must qualify the names that both namespaces declare.
    /// </summary>
    public delegate void Funcs_out1_in1<Tout1, Tin1>(out Tout1 a, Tin1 b);
    public delegate void Funcs_in1_out1<Tin1, Tout1>(Tin1 a, out Tout1 b);
    public delegate void Funcs_in1_out2<Tin1, Tout1, Tout2>(Tin1 a, out Tout1 b, out Tout2 c);
    public delegate void Funcs_in2_out2<Tin1,Tin2, Tout1, Tout2>(Tin1 a,Tin2 b, out Tout1 c, out Tout2 d);

    public delegate void Funcs_in3_out3<Tin1, Tin2,Tin3,Tout1, Tout2, Tout3>(Tin1 a, Tin2 b,Tin3 c, out Tout1 d, out Tout2 e, out Tout3 f);

    public delegate void Funcs_in1_out4<Tin1, Tout1, Tout2, Tout3, Tout4>(Tin1 a,out Tout1 d,out Tout2 e,out Tout3 f,out Tout4 g);

    public delegate void Funcs_in2_out4<Tin1,Tin2, Tout1, Tout2,Tout3, Tout4>(Tin1 a,Tin2 b, out Tout1 d, out Tout2 e, out Tout3 f, out Tout4 g);

    /// <summary>
    /// The four Funcs_ref delegates can coexist because C# treats generic types with different
    /// type-parameter counts (2, 4, 3 and 6 here) as distinct types.
    /// </summary>
    public delegate void Funcs_ref<T1,Tref1>(T1 a, ref Tref1 b);
    
    public delegate void Funcs_ref<T1,T2, Tref1, Tref2>(T1 a,T2 b, ref Tref1 c, ref Tref2 d);
    
    public delegate void Funcs_ref<T1,Tref1, Tref2>(T1 a, ref Tref1 b, ref Tref2 c);
   
    public delegate void Funcs_ref<T1,T2,T3, Tref1, Tref2,Tref3>(T1 a,T2 b, T3 c, ref Tref1 d, ref Tref2 e, ref Tref3 f);

   

}
