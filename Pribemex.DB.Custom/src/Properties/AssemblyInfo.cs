using System.Runtime.CompilerServices;

// The ODBC driver's Standard flavour (and the Access, DB2, Informix and Oracle flavours) use this
// part's Standard PBEnvironment, ProcedureSchema and SQLHelper.
[assembly: InternalsVisibleTo("Pribemex.DB.Odbc")]
