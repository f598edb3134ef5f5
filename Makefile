# make test: builds the stand-ins, the library, the example and the tests, then runs the tests
# under Mono with Xvfb. make run: starts the example (make run ARGS=dialog opens the dialog).
NUGET := $(shell dotnet nuget locals global-packages -l | sed 's/^global-packages: *//')
XUNIT := $(NUGET)xunit.runner.console/2.9.3/tools/net452/xunit.console.exe
export MONO_IOMAP := all

.PHONY: build test run clean

build:
	$(MAKE) -C stubs/native
	dotnet build example/Example.csproj
	dotnet build tests/Garvoria.ePad.Tests.csproj

test: build
	xvfb-run -a mono $(XUNIT) tests/bin/Debug/net48/Garvoria.ePad.Tests.dll -parallel none -noappdomain \
		> tests/bin/test-output.txt; status=$$?; cat tests/bin/test-output.txt; \
	awk '/Total:/ { gsub(",", ""); print $$3 - $$5 - $$7 - $$9 " passed, " $$5 + $$7 " failed, " $$9 " skipped" }' \
		tests/bin/test-output.txt; exit $$status

run: build
	xvfb-run -a mono example/bin/Debug/net48/ePadExample.exe $(ARGS)

clean:
	$(MAKE) -C stubs/native clean
	rm -rf src/bin src/obj example/bin example/obj tests/bin tests/obj stubs/System.Management/bin stubs/System.Management/obj
