/*
 * Declares a project exception type that adds nothing to Exception.
 */
namespace Build;

using System;

public class ProjectException : Exception
{
}
