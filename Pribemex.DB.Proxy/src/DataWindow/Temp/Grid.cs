#if UNITTEST

// WARNING!  This is a computer generated file, do not edit it!

namespace DataWindow.Temp
{
}

#endif
