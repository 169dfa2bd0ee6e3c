namespace Shapes;

interface

uses
  System.Collections.Generic;

type
  TShape = public class
  private
    fName: String;
  public
    constructor(aName: String);
    method Area: Double; virtual;
    method Describe(aPrefix: String; aCount: Integer): String;
    property Name: String read fName;
  end;

  TCircle = public class(TShape)
  private
    fRadius: Double;
  public
    constructor(aRadius: Double);
    method Area: Double; override;
  end;

implementation

constructor TShape(aName: String);
begin
  fName := aName;
end;

method TShape.Area: Double;
begin
  // TODO: every shape has an area
  result := 0;
end;

method TShape.Describe(aPrefix: String; aCount: Integer): String;
begin
  result := aPrefix + fName + aCount.ToString;
end;

constructor TCircle(aRadius: Double);
begin
  inherited constructor('circle');
  fRadius := aRadius;
end;

method TCircle.Area: Double;
begin
  result := 3.14159 * fRadius * fRadius;
end;

end.
