namespace Pribemex.DB.Tests;

public class BaseRulesTests
{
}
