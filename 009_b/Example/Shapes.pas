namespace Shapes;

interface

uses
  System;

type
  Shape = public class
  private
    fName: String;
  public
    property Name: String read fName;
    method Area: Double; virtual;
  end;

  Circle = public class(Shape)
  public
    Radius: Integer;
    method Grow(aBy: Integer);
  end;

implementation

method Shape.Area: Double;
begin
  result := 0;
end;

method Circle.Grow(aBy: Integer);
begin
  Radius := Radius + aBy;
  self.
end;

end.
