namespace Banking;

interface

type
  TAccount = public class
  private
    fBalance: Double;
  public
    method Withdraw(aAmount: Double): Boolean;
  end;

  TSavings = public class(TAccount)
  public
    method Close;
  end;

implementation

method TAccount.Withdraw(aAmount: Double): Boolean;
begin
  result := aAmount <= fBalance;
end;

method TSavings.Close;
begin
end;

end.
